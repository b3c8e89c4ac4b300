/*
 * Exposes one station's live data for display. Most properties read through the assigned
 * StationInfo and its RouteInfo, while NextStop and StationStateOfNext are stored here and raise
 * PropertyChanged when set from inside the assembly. The read-through properties raise no
 * notification of their own, and StationInfo must be assigned before they are used.
 */
using System.Collections.ObjectModel;

namespace PelveDor.NextStation.Data {
    public class RuntimeStationInfo : NextStationData {
        #region プロパティ

        internal StationInfo StationInfo { get; set; }

        public MultiLanguageText Name {
            // The station object itself serves as the name text.
            get { return this.StationInfo; }
        }

        public StationInfo NextStop {
            get { return this.nextStop; }
            internal set {
                if (this.nextStop != value) {
                    this.nextStop = value;
                    this.OnPropertyChanged("NextStop");
                }
            }
        }

        public StationState StationStateOfNext {
            get { return this.stationStateOfNext; }
            internal set {
                if (this.stationStateOfNext != value) {
                    this.stationStateOfNext = value;
                    this.OnPropertyChanged("StationStateOfNext");
                }
            }
        }

        public StationState StationState {
            // This is the current station's own state, while StationStateOfNext is stored
            // separately for the next stop.
            get { return this.StationInfo.StationState; }
        }

        public Side Door {
            get { return this.StationInfo.RouteInfo.Door; }
        }

        public sbyte StopPosOffset {
            get { return this.StationInfo.RouteInfo.StopPosOffset; }
        }

        public string UpdateYear {
            get { return this.StationInfo.UpdateYear; }
        }

        public string UpdateMonth {
            get { return this.StationInfo.UpdateMonth; }
        }

        public bool IsRapidSectionEnd {
            get { return this.StationInfo.RouteInfo.IsRapidSectionEnd; }
        }

        public bool IsOrigin {
            get { return this.StationInfo.IsOrigin; }
        }

        public bool IsTerminal {
            get { return this.StationInfo.IsTerminal; }
        }

        public ObservableCollection<StationNumbering> Numberings {
            get { return this.StationInfo.Numberings; }
        }

        public PlatformInfo Platform {
            // Platform and Transfer give the platform and transfer display that the station
            // currently marks as active.
            get { return this.StationInfo.ActivePlatform; }
        }

        public ObservableCollection<TransferDisplayRoot> Transfer {
            get { return this.StationInfo.ActiveTransferDisplay; }
        }

        #endregion

        #region フィールド

        private StationState stationStateOfNext;
        private StationInfo nextStop;

        #endregion
    }
}
