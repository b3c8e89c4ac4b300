/*
 * Holds a train's service data read from XML: lists of train types, names, service infos,
 * destinations and car formations, plus the entry selected from each list at run time.
 * ApplyReferences takes the index references from a RoutineInfo and picks the matching entry from
 * each list, raising a notification for each selection that changes. Cars and the selected entries
 * are not serialised, and the selections can be set only inside the assembly. The setting types
 * share MultiLanguageText for their text and add a colour index, plus a type and station
 * numberings for destinations.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data {
    /// <summary>
    /// 経路データの運行情報を表します。
    /// </summary>
    public class TrainInfo : NextStationData {
        #region プロパティ

        /// <summary>
        /// 列車の運行方向を取得または設定します。
        /// </summary>
        [XmlAttribute]
        public Direction Direction { get; set; }

        /// <summary>
        /// 列車の種別の定義を取得または設定します。
        /// </summary>
        [XmlArrayItem("TrainType")]
        public ObservableCollection<TrainInfoSetting> TrainTypes { get; set; }

        /// <summary>
        /// 列車の種別を取得します。
        /// </summary>
        [XmlIgnore]
        public TrainInfoSetting TrainType {
            get { return this.trainType; }
            internal set {
                // Each selection setter skips the event when the new value equals the current one,
                // so reapplying the same references raises nothing.
                if (this.trainType != value) {
                    this.trainType = value;
                    this.OnPropertyChanged("TrainType");
                }
            }
        }

        /// <summary>
        /// 列車の列車名の定義を取得または設定します。
        /// </summary>
        [XmlArrayItem("TrainName")]
        public ObservableCollection<TrainInfoSetting> TrainNames { get; set; }

        /// <summary>
        /// 列車の列車名を取得します。
        /// </summary>
        [XmlIgnore]
        public TrainInfoSetting TrainName {
            get { return this.trainName; }
            internal set {
                if (this.trainName != value) {
                    this.trainName = value;
                    this.OnPropertyChanged("TrainName");
                }
            }
        }

        /// <summary>
        /// 列車のサービス情報の定義を取得または設定します。
        /// </summary>
        [XmlArrayItem("ServiceInfo")]
        public ObservableCollection<TrainInfoSetting> ServiceInfos { get; set; }

        /// <summary>
        /// 列車のサービス情報を取得します。
        /// </summary>
        [XmlIgnore]
        public TrainInfoSetting ServiceInfo {
            get { return this.serviceInfo; }
            internal set {
                if (this.serviceInfo != value) {
                    this.serviceInfo = value;
                    this.OnPropertyChanged("ServiceInfo");
                }
            }
        }

        /// <summary>
        /// 列車の行き先の定義を取得または設定します。
        /// </summary>
        [XmlArrayItem("Destination")]
        public ObservableCollection<Destination> Destinations { get; set; }

        /// <summary>
        /// 列車の行き先を取得します。
        /// </summary>
        [XmlIgnore]
        public Destination Destination {
            get { return this.destination; }
            internal set {
                if (this.destination != value) {
                    this.destination = value;
                    this.OnPropertyChanged("Destination");
                }
            }
        }

        /// <summary>
        /// 列車の車両構成の定義を取得または設定します。
        /// </summary>
        [XmlArrayItem("Cars")]
        public ObservableCollection<Train> CarsDefinition { get; set; }

        /// <summary>
        /// 編成を取得または設定します。
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<Car> Cars { get; set; }

        /// <summary>
        /// 現在の列車の運行状態を取得または設定します。
        /// </summary>
        [XmlIgnore]
        public TrainState TrainState {
            // Unlike the selections, TrainState can also be set from outside the assembly.
            get { return this.trainState; }
            set {
                if (this.trainState != value) {
                    this.trainState = value;
                    this.OnPropertyChanged("TrainState");
                }
            }
        }

        #endregion

        #region フィールド

        private TrainInfoSetting trainType;
        private TrainInfoSetting trainName;
        private TrainInfoSetting serviceInfo;
        private Destination destination;
        private TrainState trainState;

        #endregion

        #region コンストラクタ

        public TrainInfo() {
            // Every definition list starts empty, so ApplyReferences can run before any XML is
            // loaded and simply yields null selections.
            this.TrainTypes = new ObservableCollection<TrainInfoSetting>();
            this.TrainNames = new ObservableCollection<TrainInfoSetting>();
            this.ServiceInfos = new ObservableCollection<TrainInfoSetting>();
            this.Destinations = new ObservableCollection<Destination>();
            // CarsDefinition holds the formations read from XML; Cars, the formation in use, is
            // not created here and stays null until assigned.
            this.CarsDefinition = new ObservableCollection<Train>();
        }

        #endregion

        #region メソッド

        internal void ApplyReferences(RoutineInfo routineInfo) {
            // Each selection is the entry at the routine's index when that index lies within the
            // list, and null otherwise. With three train types, a ref of 2 picks the third type,
            // while 3 gives null, as would a negative ref.
            this.TrainType = this.TrainTypes.Count > routineInfo.TrainTypeRef && routineInfo.TrainTypeRef >= 0 ? this.TrainTypes[routineInfo.TrainTypeRef] : null;
            this.TrainName = this.TrainNames.Count > routineInfo.TrainNameRef && routineInfo.TrainNameRef >= 0 ? this.TrainNames[routineInfo.TrainNameRef] : null;
            this.ServiceInfo = this.ServiceInfos.Count > routineInfo.ServiceInfoRef && routineInfo.ServiceInfoRef >= 0 ? this.ServiceInfos[routineInfo.ServiceInfoRef] : null;
            this.Destination = this.Destinations.Count > routineInfo.DestinationRef && routineInfo.DestinationRef >= 0 ? this.Destinations[routineInfo.DestinationRef] : null;
        }

        #endregion
    }

    public class TrainInfoSetting : MultiLanguageText {
        /// <summary>
        /// XmlSerializer writes only public members, so this internal field never appears in the
        /// XML and holds whatever object is attached at run time.
        /// </summary>
        internal object MetaData;

        /// <summary>
        /// Defaults to 0, and a value of 0 is omitted when written back to XML.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(0)]
        public byte ColorIndex { get; set; }
    }

    public class Destination : TrainInfoSetting {
        [XmlAttribute]
        public DestinationTypes DestinationType { get; set; }

        [XmlArrayItem("Numbering")]
        public ObservableCollection<StationNumbering> Numberings { get; set; }
    }

    public class Train {
        /// <summary>
        /// Each Train is one titled formation whose cars are read from repeated Car elements.
        /// </summary>
        [XmlElement("Car")]
        public ObservableCollection<Car> Cars { get; set; }

        [XmlAttribute]
        public string Title { get; set; }
    }

    /// <summary>
    /// 経路データの車両情報を表します。
    /// </summary>
    public class Car : NextStationData {
        #region プロパティ

        /// <summary>
        /// 車番を取得または設定します。
        /// </summary>
        [XmlText]
        public string CarNumber { get; set; }

        /// <summary>
        /// 先頭車両かどうかを取得または設定します。
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsTrainHead { get; set; }

        /// <summary>
        /// 最後尾車両かどうかを取得または設定します。
        /// </summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsTrainTail { get; set; }

        [XmlIgnore]
        public sbyte CarPosition { get; set; }

        [XmlIgnore]
        public bool IsActive {
            get { return this.isActive; }
            internal set {
                // Only an actual change raises IsActive, so activating an already active car again
                // raises nothing.
                if (this.isActive != value) {
                    this.isActive = value;
                    this.OnPropertyChanged("IsActive");
                }
            }
        }

        #endregion

        #region フィールド

        private bool isActive;

        #endregion
    }
}
