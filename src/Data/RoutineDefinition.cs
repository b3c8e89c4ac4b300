/*
 * Defines display routines read from XML as lists for the main and optional areas. Each routine is
 * a titled list of steps, and each step gives a language, duration, optional area mode and page. A
 * routine tracks its position through StepIndex and ElapsedTime, and NextStep and PrevStep wrap
 * around at the ends. Routine is a struct, so stepping a copy leaves the stored routine unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data {
    public class RoutineDefinition : NextStationData {
        #region プロパティ

        [XmlArrayItem("Routine")]
        public ObservableCollection<Routine> MainAreaRoutines {
            get { return this.mainAreaRoutines; }
            set {
                if (this.mainAreaRoutines != value) {
                    this.mainAreaRoutines = value;
                    this.OnPropertyChanged("MainAreaRoutines");
                }
            }
        }

        [XmlArrayItem("Routine")]
        public ObservableCollection<Routine> OptionalAreaRoutines {
            get { return this.optionalAreaRoutines; }
            set {
                if (this.optionalAreaRoutines != value) {
                    this.optionalAreaRoutines = value;
                    this.OnPropertyChanged("OptionalAreaRoutines");
                }
            }
        }

        #endregion

        #region フィールド

        private ObservableCollection<Routine> mainAreaRoutines;
        private ObservableCollection<Routine> optionalAreaRoutines;

        #endregion

        #region コンストラクタ

        public RoutineDefinition() {
            // Both lists start empty rather than null, so routines can be added before any XML is
            // loaded.
            this.mainAreaRoutines = new ObservableCollection<Routine>();
            this.optionalAreaRoutines = new ObservableCollection<Routine>();
        }

        #endregion
    }

    public class Step {
        [XmlAttribute]
        public Language Language { get; set; }
        [XmlAttribute]
        public byte Duration { get; set; }
        [XmlAttribute]
        public OptionalAreaMode Mode { get; set; }
        [XmlAttribute]
        public byte Page { get; set; }

        public Step() {
            // A step shows Kanji unless the XML names another language.
            this.Language = Language.Kanji;
        }
    }

    public class MainAreaStep : Step {
    }

    public class OptionalAreaStep : Step {
    }

    public struct Routine {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlArrayItem("Step")]
        public List<Step> Steps { get; set; }

        [XmlIgnore]
        public int StepIndex { get; set; }

        [XmlIgnore]
        public int ElapsedTime { get; set; }

        [XmlIgnore]
        public Step Current {
            // Throws if StepIndex is outside Steps, including when Steps is empty.
            get { return this.Steps[this.StepIndex]; }
        }

        internal void NextStep() {
            // With three steps, the index runs 0, 1, 2 and then back to 0.
            if (this.StepIndex < this.Steps.Count - 1) {
                this.StepIndex++;
            } else {
                this.StepIndex = 0;
            }
        }

        internal void PrevStep() {
            // From 0 the index wraps to the last step; with three steps, 0 goes to 2.
            if (this.StepIndex > 0) {
                this.StepIndex--;
            } else {
                this.StepIndex = this.Steps.Count - 1;
            }
        }
    }

    public class OptionalAreaRoutine {
        /// <summary>
        /// These are fields, so NextStep on Left or Right changes the stored routine rather than a
        /// copy.
        /// </summary>
        internal Routine Left;
        internal Routine Right;
    }
}
