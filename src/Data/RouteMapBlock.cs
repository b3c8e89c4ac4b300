/*
 * Describes a route map block read from XML: its direction, whether a branch border at its end is
 * ignored, and its stations. Each station adds entry and exit flags, a numeric Ref and stop
 * patterns per train type. The block start and end flags and IsEndOfOperation are not read from
 * XML and can be set only inside the assembly.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data {
    public class RouteMapBlock {
        [XmlAttribute]
        public Direction Direction { get; set; }

        [XmlAttribute]
        public bool IgnoreBranchBorderAtBlockEnd { get; set; }

        [XmlElement("Station")]
        public ObservableCollection<RouteMapElementForBlock> Stations { get; set; }
    }

    public class RouteMapElementForBlock : RouteMapElement {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsEntryPoint { get; set; }

        [XmlAttribute]
        [DefaultValue(false)]
        public bool IsExitPoint { get; set; }

        [XmlIgnore]
        public bool IsRouteMapBlockStart { get; internal set; }

        [XmlIgnore]
        public bool IsRouteMapBlockEnd { get; internal set; }

        [XmlAttribute]
        public ushort Ref;

        [XmlArrayItem("StopPattern")]
        public ObservableCollection<StopPattern> StopPatterns { get; set; }
    }

    public class StopPattern {
        [XmlAttribute]
        public byte TrainTypeRef { get; set; }

        [XmlAttribute]
        public StationState StationState { get; set; }

        [XmlIgnore]
        public bool IsEndOfOperation { get; internal set; }
    }
}
