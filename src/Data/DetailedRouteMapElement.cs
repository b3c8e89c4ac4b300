/*
 * Adds start and end flags for the detailed route map to a route map element. The omission flags
 * and Transfer are not stored here: they read through StationInfo on every access, so StationInfo
 * must be set first.
 */
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace PelveDor.NextStation.Data
{
    public class DetailedRouteMapElement : RouteMapElement
    {
        public bool IsStartOfDetailedRouteMap { get; set; }

        public bool IsEndOfDetailedRouteMap { get; set; }

        public bool IsOmissionStart { get { return StationInfo.RouteInfo.IsOmissionStart; } }

        public bool IsOmissionEnd { get { return StationInfo.RouteInfo.IsOmissionEnd; } }

        public ObservableCollection<TransferDisplayRoot> Transfer { get { return StationInfo.ActiveTransferDisplay; } }
    }
}
