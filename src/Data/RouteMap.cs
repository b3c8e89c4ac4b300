/*
 * Wraps a StationInfo for the route map: most properties read straight through to the wrapped
 * station, and its PropertyChanged events are raised again from this element under the same names.
 * At junctions, the line colour before and after a station comes from the active upstream or
 * downstream branch; elsewhere it comes from LineColorIndex. Most getters dereference StationInfo,
 * so it must be assigned before they are read, and Direction throws for a station outside the
 * route.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data {
    public class RouteMapElement : NextStationData {
        #region フィールド

        private StationInfo stationInfo;

        #endregion

        #region プロパティ

        [XmlIgnore]
        public StationInfo StationInfo {
            get { return this.stationInfo; }
            // Removing the handler before adding it means that reassigning the same station still
            // leaves exactly one subscription.
            set {
                if (this.stationInfo != null) {
                    this.stationInfo.PropertyChanged -= this.StationInfo_PropertyChanged;
                }

                if (value != null) {
                    this.stationInfo = value;
                    this.stationInfo.PropertyChanged += this.StationInfo_PropertyChanged;
                }
            }
        }

        [XmlIgnore]
        public int StationId { get; set; }

        [XmlIgnore]
        public MultiLanguageText StationName { get; set; }

        [XmlIgnore]
        public StationState StationState {
            get { return this.StationInfo.StationState; }
        }

        [XmlIgnore]
        public StationState InitialStationState {
            get { return this.StationInfo.InitialStationState; }
        }

        [XmlIgnore]
        public Direction Direction {
            get {
                if (this.StationInfo.IsOutOfRoute) {
                    throw new InvalidOperationException();
                } else {
                    return this.StationInfo.RouteInfo.Direction;
                }
            }
        }

        [XmlIgnore]
        public string ArrivalTime {
            get { return this.StationInfo.ArrivalTime; }
        }

        [XmlIgnore]
        public bool IsArrivalTimeEnabled {
            get {
                // Enabled when the station is on the route and either MaxArrivalTimeToDisplay is
                // 0, which turns the limit off, or the accumulated arrival time is above 0 and at
                // most that limit. With a limit of 30, a value of 25 is enabled, while 0 or 31 are
                // not.
                return !this.StationInfo.IsOutOfRoute && ((this.MaxArrivalTimeToDisplay >= this.StationInfo.RouteInfo.AccumulatedArrivalTime && this.StationInfo.RouteInfo.AccumulatedArrivalTime > 0) || this.MaxArrivalTimeToDisplay == 0);
            }
        }

        [XmlIgnore]
        public bool IsCurrent {
            get { return this.StationInfo.IsCurrent; }
        }

        [XmlIgnore]
        public bool IsOrigin {
            get { return this.StationInfo.IsOrigin; }
        }

        [XmlIgnore]
        public bool IsTerminal {
            get { return this.StationInfo.IsTerminal; }
        }

        [XmlIgnore]
        public bool IsLineStart {
            get { return this.StationInfo.IsLineStart; }
        }

        [XmlIgnore]
        public bool IsLineEnd {
            get { return this.StationInfo.IsLineEnd; }
        }

        [XmlIgnore]
        public bool IsJunction {
            get { return this.StationInfo.IsJunction; }
        }

        /// <summary>
        /// At a junction the colour before the station comes from the branch the train arrives on.
        /// Going Opposite, that is the active downstream branch; going Forward, it is the active
        /// upstream branch.
        /// </summary>
        [XmlIgnore]
        public byte LineColorIndexAtBeforeStation {
            get {
                if (this.IsJunction && !this.StationInfo.IsOutOfRoute) {
                    // At the origin, the colour after the station is reused for the before side.
                    if (this.IsOrigin) {
                        return this.LineColorIndexAtAfterStation;
                    } else {
                        if (this.Direction == Direction.Opposite) {
                            return this.DownstreamBranches.ActiveBranch.LineColorIndex;
                        } else {
                            return this.UpstreamBranches.ActiveBranch.LineColorIndex;
                        }
                    }
                } else {
                    return this.LineColorIndex;
                }
            }
        }

        [XmlIgnore]
        public byte LineColorIndexAtAfterStation {
            get {
                // Mirrors the before colour: at the terminal the before colour is reused;
                // otherwise the branch the train leaves on supplies it, downstream going Forward
                // and upstream going Opposite.
                if (this.IsJunction && !this.StationInfo.IsOutOfRoute) {
                    if (this.IsTerminal) {
                        return this.LineColorIndexAtBeforeStation;
                    } else {
                        if (this.Direction == Direction.Opposite) {
                            return this.UpstreamBranches.ActiveBranch.LineColorIndex;
                        } else {
                            return this.DownstreamBranches.ActiveBranch.LineColorIndex;
                        }
                    }
                } else {
                    return this.LineColorIndex;
                }
            }
        }

        [XmlIgnore]
        public Branches UpstreamBranches {
            get { return this.StationInfo.UpstreamBranches; }
        }

        [XmlIgnore]
        public Branches DownstreamBranches {
            get { return this.StationInfo.DownstreamBranches; }
        }

        [XmlIgnore]
        public ObservableCollection<StationNumbering> Numberings {
            get { return this.StationInfo.Numberings; }
        }

        #endregion

        #region 内部プロパティ

        internal byte LineColorIndex { get; set; }
        internal byte MaxArrivalTimeToDisplay { get; set; }

        /// <summary>
        /// Origin is checked before Terminal, so a station marked as both is treated as an origin.
        /// </summary>
        internal TransferUsingType TransferUsingType {
            get {
                if (this.IsOrigin) {
                    return TransferUsingType.Origin;
                } else if (this.IsTerminal) {
                    return TransferUsingType.Terminal;
                } else {
                    return TransferUsingType.Intermediate;
                }
            }
        }

        #endregion

        #region メソッド

        private void StationInfo_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Every station property change is raised again under the same name, and an
            // ArrivalTime change also announces IsArrivalTimeEnabled so that bindings to it are
            // read again.
            this.OnPropertyChanged(e.PropertyName);
            if (e.PropertyName == "ArrivalTime") {
                this.OnPropertyChanged("IsArrivalTimeEnabled");
            }
        }

        #endregion
    }

    public struct LineColorIndex {
        public byte BeforeStation { get; set; }
        public byte AfterStation { get; set; }
    }

    internal class DetailedRouteMapManager {
        internal List<DetailedRouteMapElement> LineInfo { get; set; }
    }
}
