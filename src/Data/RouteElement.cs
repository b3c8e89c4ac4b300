/*
 * Holds one station of a route. Its XML-serialized part covers the stop flag, door side, stop
 * offset, platform and transfer references, the four phase definitions and the omission ranges.
 * Its XmlIgnore part holds values that Route writes at runtime: position flags, direction, arrival
 * minutes and omission markers. Each runtime setter is internal and calls OnPropertyChanged only
 * when the stored value actually differs. Because of that, Route can reassign every flag on every
 * station after each move, and only the stations that flip notify.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 経路を構成する1駅の情報を表します。
    /// </summary>
    public class RouteElement : NextStationData
    {
        /// <summary>
        /// Backing fields for the notifying runtime properties. They are private, so XmlSerializer
        /// never writes them.
        /// </summary>
        private bool isCurrent;
        private bool isOrigin;
        private bool isTerminal;
        private Direction direction;
        private int accumulatedArrivalTime;
        private bool isOmissionStart;
        private bool isOmissionEnd;

        /// <summary>
        /// 新しいインスタンスを生成します。エディタが追加する駅は停車駅です。
        /// </summary>
        public RouteElement()
        {
            // A station built here, by the editor or by XmlSerializer, is a stop unless the file
            // says otherwise.
            Stop = true;
            // All four phase definitions exist from the start, so Route.UpdateArrivalTime can read
            // each Duration without null checks.
            Running = new RoutineInfo();
            Arriving = new RoutineInfo();
            Stopping = new RoutineInfo();
            Departing = new RoutineInfo();
            Omissions = new ObservableCollection<Omission>();
        }

        #region ファイルに保存される情報
        /// <summary>路線の駅リストにおけるこの駅のインデックスを取得または設定します。</summary>
        [XmlAttribute]
        public ushort Ref { get; set; }

        /// <summary>この駅に停車するかどうかを取得または設定します。</summary>
        [XmlAttribute]
        public bool Stop { get; set; }

        /// <summary>この駅で開く扉の側を取得または設定します。</summary>
        [XmlAttribute]
        public Side Door { get; set; }

        /// <summary>この駅での停車位置のずれ (号車数) を取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(typeof(sbyte), "0")]
        public sbyte StopPosOffset { get; set; }

        /// <summary>この駅が快速運転区間の終わりであるかどうかを取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsRapidSectionEnd { get; set; }

        /// <summary>この駅で使用するホームのインデックスを取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte PlatformRef { get; set; }

        /// <summary>この駅で使用する乗り換え案内定義のインデックスを取得または設定します。</summary>
        [XmlAttribute]
        [DefaultValue(typeof(byte), "0")]
        public byte TransferRef { get; set; }

        /// <summary>この駅へ走行中の表示定義を取得または設定します。</summary>
        public RoutineInfo Running { get; set; }

        /// <summary>この駅への到着直前の表示定義を取得または設定します。</summary>
        public RoutineInfo Arriving { get; set; }

        /// <summary>この駅での停車中の表示定義を取得または設定します。</summary>
        public RoutineInfo Stopping { get; set; }

        /// <summary>この駅の発車直後の表示定義を取得または設定します。</summary>
        public RoutineInfo Departing { get; set; }

        /// <summary>列車がこの駅にいる間、詳細路線図で省略する区間を取得または設定します。</summary>
        [XmlArrayItem("Omission")]
        public ObservableCollection<Omission> Omissions { get; set; }
        #endregion

        #region 実行時の情報
        /// <summary>この駅の路線上の駅情報を取得または設定します。</summary>
        [XmlIgnore]
        public StationInfo StationInfo { get; set; }

        /// <summary>列車が現在この駅にいるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool IsCurrent
        {
            get { return isCurrent; }
            // Route.UpdatePositionFlags assigns this on every station after each move; the guard
            // limits notifications to the stations whose state flips.
            internal set { if (isCurrent != value) { isCurrent = value; OnPropertyChanged("IsCurrent"); } }
        }

        /// <summary>この駅が始発駅であるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool IsOrigin
        {
            get { return isOrigin; }
            internal set { if (isOrigin != value) { isOrigin = value; OnPropertyChanged("IsOrigin"); } }
        }

        /// <summary>この駅が終着駅であるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool IsTerminal
        {
            get { return isTerminal; }
            internal set { if (isTerminal != value) { isTerminal = value; OnPropertyChanged("IsTerminal"); } }
        }

        /// <summary>この駅での列車の運行方向を取得します。</summary>
        [XmlIgnore]
        public Direction Direction
        {
            get { return direction; }
            internal set { if (direction != value) { direction = value; OnPropertyChanged("Direction"); } }
        }

        /// <summary>この駅に到着するまでの時間 (分) を取得します。</summary>
        [XmlIgnore]
        public int AccumulatedArrivalTime
        {
            get { return accumulatedArrivalTime; }
            // Whole minutes, rounded up, written by Route.UpdateArrivalTime. The value is 0 for
            // stations it did not reach as a stop.
            internal set { if (accumulatedArrivalTime != value) { accumulatedArrivalTime = value; OnPropertyChanged("AccumulatedArrivalTime"); } }
        }

        /// <summary>この駅の次から詳細路線図の省略が始まるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool IsOmissionStart
        {
            get { return isOmissionStart; }
            // Set on the station just before an omitted range; every call of
            // Route.GetOmissionsAppliedStationsAhead first clears it on all stations.
            internal set { if (isOmissionStart != value) { isOmissionStart = value; OnPropertyChanged("IsOmissionStart"); } }
        }

        /// <summary>この駅の前で詳細路線図の省略が終わるかどうかを取得します。</summary>
        [XmlIgnore]
        public bool IsOmissionEnd
        {
            get { return isOmissionEnd; }
            // Set on the station just after an omitted range; cleared together with the start
            // marker.
            internal set { if (isOmissionEnd != value) { isOmissionEnd = value; OnPropertyChanged("IsOmissionEnd"); } }
        }
        #endregion
    }
}
