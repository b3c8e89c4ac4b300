/*
 * Represents a station loaded from the line XML, together with run-time state attached while the
 * train runs. Assigning RouteInfo links the station to its element of the current route. The
 * station subscribes to that element's change events, resets StationState to the state the route
 * implies, and re-raises its own change events so bindings refresh. IsCurrent, ArrivalTime,
 * ActivePlatform and ActiveTransferDisplay read through RouteInfo and fall back to false, empty or
 * null when the station is outside the route. The branch lists are filled by
 * Line.ApplyLineColorInfo and drive the line-start, line-end and junction flags.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 駅情報を表します。
    /// </summary>
    public class StationInfo : MultiLanguageText
    {
        private RouteElement routeInfo;
        private StationState stationState;

        internal RouteElement RouteInfo
        {
            get { return routeInfo; }
            set
            {
                // The handler is moved from the old element to the new one, so the station stops
                // forwarding events from an element it no longer represents.
                if (routeInfo != value)
                {
                    // 既存のイベントハンドラを登録解除
                    if (routeInfo != null)
                        routeInfo.PropertyChanged -= RouteInfo_PropertyChanged;

                    routeInfo = value;

                    // 新しいイベントハンドラを登録
                    if (routeInfo != null)
                        routeInfo.PropertyChanged += RouteInfo_PropertyChanged;

                    // Resetting here means that attaching a new route element discards any state
                    // set during an earlier run.
                    InitializeStationState();
                    
                    // These derived properties read RouteInfo, so they are announced explicitly;
                    // StationState raises its own event from its setter.
                    OnPropertyChanged("IsCurrent");
                    OnPropertyChanged("IsOrigin");
                    OnPropertyChanged("IsTerminal");
                    OnPropertyChanged("ArrivalTime");
                }
            }
        }

        /// <summary>乗務する経路に含まれていない駅であるかどうかを取得します。</summary>
        internal bool IsOutOfRoute => RouteInfo == null;

        /// <summary>Platformエレメントへの参照</summary>
        internal PlatformInfo ActivePlatform => (IsOutOfRoute || Platforms == null || RouteInfo.PlatformRef >= Platforms.Count) ? null : Platforms[RouteInfo.PlatformRef];

        /// <summary>
        /// Returns null when the station is outside the route, has no transfer display definitions,
        /// or the route's TransferRef is past the end of the list; otherwise returns the displays
        /// of the referenced definition.
        /// </summary>
        internal ObservableCollection<TransferDisplayRoot> ActiveTransferDisplay => 
            (IsOutOfRoute || TransferDisplayDefinitions == null) ? null : 
                (RouteInfo.TransferRef >= TransferDisplayDefinitions.Count) ? null : 
                    TransferDisplayDefinitions[RouteInfo.TransferRef].TransferDisplays;

        [System.Xml.Serialization.XmlAttribute]
        public string UpdateYear { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string UpdateMonth { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public byte BranchDefinitionRef { get; set; }

        /// <summary>乗務する経路に含まれていた場合の初期状態を取得します。</summary>
        [System.Xml.Serialization.XmlIgnore]
        public StationState InitialStationState => IsOutOfRoute
            ? StationState.Default : (RouteInfo.Stop) ? StationState.Stop : StationState.Pass;


        /// <summary>この駅の最新の状態を取得します。</summary>
        [System.Xml.Serialization.XmlIgnore]
        public StationState StationState
        {
            get { return stationState; }
            // The event is raised only when the state actually changes.
            internal set { if (stationState != value) { stationState = value; OnPropertyChanged("StationState"); } }
        }

        /// <summary>
        /// Only stations in the route where the train stops show a time; passed stations and
        /// stations outside the route give an empty string.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string ArrivalTime => (!IsOutOfRoute && RouteInfo.Stop) ? RouteInfo.AccumulatedArrivalTime.ToString() : string.Empty;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsCurrent => !IsOutOfRoute && RouteInfo.IsCurrent;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsOrigin => !IsOutOfRoute && RouteInfo.IsOrigin;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsTerminal => !IsOutOfRoute && RouteInfo.IsTerminal;

        /// <summary>
        /// A station is a line start when branches leave it only downstream, and a line end when
        /// branches reach it only from upstream; a station with a branch on each side is neither.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsLineStart => UpstreamBranches.Count == 0 && DownstreamBranches.Count > 0;

        [System.Xml.Serialization.XmlIgnore]
        public bool IsLineEnd => UpstreamBranches.Count > 0 && DownstreamBranches.Count == 0;

        /// <summary>
        /// Branches on both sides are counted together, so a station where one branch ends and
        /// another starts is a junction, and so is a station where two branches start.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsJunction => (UpstreamBranches.Count + DownstreamBranches.Count) >= 2;

        /// <summary>
        /// Private setters keep these lists as the instances created in the constructor, which
        /// ApplyLineColorInfo adds to.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Branches UpstreamBranches { get; private set; }

        [System.Xml.Serialization.XmlIgnore]
        public Branches DownstreamBranches { get; private set; }


        /// <summary>
        /// Not read from the line XML; ApplyAdditionalStationInfo fills it from the device setting.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<StationName> Aliases { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Numbering")]
        public ObservableCollection<StationNumbering> Numberings { get; set; }

        [System.Xml.Serialization.XmlArrayItem("Platform")]
        public ObservableCollection<PlatformInfo> Platforms { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<TransferDisplayDefinition> TransferDisplayDefinitions { get; set; }

        [System.Xml.Serialization.XmlElement]
        public Transfer Transfer { get; set; }

        /// <summary>
        /// 新しいStationInfoクラスのインスタンスを生成します。
        /// </summary>
        public StationInfo()
        {
            // Created here rather than left null, because the flags above read Count without a
            // null check.
            UpstreamBranches = new Branches();
            DownstreamBranches = new Branches();
        }

        private void RouteInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The route element's arrival time is exposed here as the formatted ArrivalTime
            // string, so its change is renamed. All other property names, such as IsCurrent, match
            // this class and are forwarded unchanged.
            if (e.PropertyName == "AccumulatedArrivalTime")
            {
                OnPropertyChanged("ArrivalTime");
                return;
            }
            OnPropertyChanged(e.PropertyName);
        }

        internal void InitializeStationState()
        {
            // Called from the RouteInfo setter; other code in the assembly can also call it to
            // return the station to its route-derived state.
            StationState = InitialStationState;
        }
    }

    /// <summary>
    /// 駅ナンバリング情報を表します。
    /// </summary>
    public class StationNumbering
    {
        /// <summary>路線記号を取得します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public string LineLetter { get; set; }

        /// <summary>ナンバリングを取得します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public string StationNumber { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public string Code { get; set; }
    }
}
