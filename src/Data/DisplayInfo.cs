/*
 * Holds display state as change-notifying properties: the language for the whole display, the
 * optional area's mode and page, and a clock's hour and minute strings. Each setter writes only
 * when the value differs and then raises PropertyChanged through the shared base, so assigning an
 * equal value raises nothing. Language and the Time strings can be set only from inside the
 * assembly, while Mode and Page are publicly settable.
 */
namespace PelveDor.NextStation.Data {
    /// <summary>
    /// Adds the optional area's mode and page to the language inherited from DisplayInfo, so one
    /// instance carries all three.
    /// </summary>
    public class OptionalAreaDisplayInfo : DisplayInfo {
        #region プロパティ

        public OptionalAreaMode Mode {
            get { return this.mode; }
            set {
                if (this.mode != value) {
                    this.mode = value;
                    this.OnPropertyChanged("Mode");
                }
            }
        }

        public byte Page {
            get { return this.page; }
            set {
                if (this.page != value) {
                    this.page = value;
                    this.OnPropertyChanged("Page");
                }
            }
        }

        #endregion

        #region フィールド

        private OptionalAreaMode mode;
        private byte page;

        #endregion
    }

    public class DisplayInfo : NextStationData {
        #region プロパティ

        /// <summary>
        /// IsJapanese has no field of its own, so its change is detected by comparing the old and
        /// new language before the field is overwritten, and raised after it. Switching between
        /// Kanji and Hiragana does not raise it.
        /// </summary>
        public Language Language {
            get { return this.language; }
            internal set {
                if (this.language != value) {
                    var isJapaneseChanged = this.IsJapanese != (value == Language.Kanji | value == Language.Hiragana);
                    this.language = value;
                    if (isJapaneseChanged) {
                        this.OnPropertyChanged("IsJapanese");
                    }
                    this.OnPropertyChanged("Language");
                }
            }
        }

        public bool IsJapanese {
            // Kanji and Hiragana both count as Japanese; every other language gives false.
            get { return this.language == Language.Kanji | this.language == Language.Hiragana; }
        }

        #endregion

        #region フィールド

        private Language language;

        #endregion

        #region コンストラクタ

        public DisplayInfo() {
            // A new instance starts in Kanji, so IsJapanese is true until Language is changed.
            this.language = Language.Kanji;
        }

        #endregion
    }

    public class Time : NextStationData {
        #region プロパティ

        /// <summary>
        /// Hour and Minute are separate strings, so each raises its own notification; changing only
        /// the minute leaves Hour silent.
        /// </summary>
        public string Hour {
            get { return this.hour; }
            internal set {
                if (this.hour != value) {
                    this.hour = value;
                    this.OnPropertyChanged("Hour");
                }
            }
        }

        public string Minute {
            get { return this.minute; }
            internal set {
                if (this.minute != value) {
                    this.minute = value;
                    this.OnPropertyChanged("Minute");
                }
            }
        }

        #endregion

        #region フィールド

        private string hour;
        private string minute;

        #endregion
    }
}
