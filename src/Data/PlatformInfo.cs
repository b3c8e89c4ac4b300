/*
 * Describes a station platform as a tree read from XML: a platform holds blocks, each block holds
 * exits and units, and each unit holds groups of platform objects. Attributes carry the scalar
 * settings, while XmlIgnore members are computed or attached at run time. HasMultipleExitsBlock
 * and HasMultipleObjectsGroup walk this tree and stop at the first match, so Blocks and every
 * nested collection must be non-null. An exit index of -1 in TargetExit or ConnectToExit is the
 * default and is omitted from the XML when unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using PelveDor.NextStation.Utilities;

namespace PelveDor.NextStation.Data {
    public class PlatformInfo {
        [XmlAttribute]
        public string Title { get; set; }

        [XmlAttribute]
        public TargetDirection TargetDirection { get; set; }

        [XmlAttribute]
        public byte Length { get; set; }

        [XmlAttribute]
        public bool WatchYourStep { get; set; }

        [XmlIgnore]
        public UpdateInfo UpdateInfo { get; set; }

        [XmlIgnore]
        public bool HasMultipleExitsBlock {
            // Gives true as soon as one block has two or more exits; an empty Blocks list gives
            // false.
            get {
                foreach (var block in this.Blocks) {
                    if (block.Exits.Count > 1) {
                        return true;
                    }
                }
                return false;
            }
        }

        [XmlIgnore]
        public bool HasMultipleObjectsGroup {
            get {
                // Searches every block, unit and group; the first group holding two or more
                // objects ends the search with true.
                foreach (var block in this.Blocks) {
                    foreach (var unit in block.Units) {
                        foreach (var group in unit.ObjectGroups) {
                            if (group.Objects.Count > 1) {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
        }

        [XmlElement("PlatformBlock")]
        public List<PlatformBlock> Blocks { get; set; }

        public PlatformInfo() {
            // TargetDirection starts as Both, and XML without that attribute keeps this value.
            this.TargetDirection = TargetDirection.Both;
        }
    }

    public class PlatformBlock {
        [XmlAttribute]
        public byte Length { get; set; }

        [XmlArrayItem("Exit")]
        public ObservableCollection<Exit> Exits { get; set; }

        [XmlArrayItem("PlatformUnit")]
        public List<PlatformUnit> Units { get; set; }
    }

    public class PlatformUnit {
        [XmlElement("ObjectGroup")]
        public ObservableCollection<PlatformObjectGroup> ObjectGroups { get; set; }
    }

    public class PlatformObjectGroup {
        [XmlElement("PlatformObject")]
        public ObservableCollection<PlatformObject> Objects { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public sbyte TargetExit { get; set; }

        [XmlIgnore]
        public bool HasDownExit {
            get {
                // True when any object's key counts as a down object under IsDownObject; an empty
                // group gives false.
                return this.Objects.Any(o => o.Key.IsDownObject());
            }
        }

        public PlatformObjectGroup() {
            // Matches the DefaultValue of -1, so a group without a TargetExit attribute reads as
            // -1, and writing -1 back omits the attribute.
            this.TargetExit = -1;
        }
    }

    public class PlatformObject {
        [XmlAttribute]
        public PlatformObjectKey Key { get; set; }

        [XmlAttribute]
        public PlatformObjectDirection Direction { get; set; }

        [XmlAttribute]
        public PlatformObjectPos Pos { get; set; }

        [XmlAttribute]
        [DefaultValue(-1)]
        public sbyte ConnectToExit { get; set; }

        [XmlAttribute]
        public ConnectorPos ConnectorPos { get; set; }

        public PlatformObject() {
            this.Pos = PlatformObjectPos.Center;
            this.ConnectToExit = -1;
            this.ConnectorPos = ConnectorPos.Center;
        }
    }

    /// <summary>
    /// Starts as a list of one object. Its up and down checks look only at the first object's key,
    /// so they throw if Objects is emptied.
    /// </summary>
    public class PlatformObjectPack {
        public List<PlatformObject> Objects { get; set; }

        internal PlatformObjectPack(PlatformObject obj) {
            this.Objects = new List<PlatformObject> { obj };
        }

        internal bool IsUpObject {
            get { return this.Objects.First().Key.IsUpObject(); }
        }

        internal bool IsDownObject {
            get { return this.Objects.First().Key.IsDownObject(); }
        }
    }

    public class Exit : MultiLanguageText {
        [XmlAttribute]
        public byte Offset { get; set; }

        [XmlAttribute]
        public byte Length { get; set; }

        [XmlAttribute]
        public ExitEndPos StartPos { get; set; }

        [XmlAttribute]
        public ExitEndPos EndPos { get; set; }

        [XmlAttribute]
        public bool IsConnectedDirectly { get; set; }

        public Exit() {
            // An exit runs from Back to Front unless the XML gives StartPos or EndPos.
            this.StartPos = ExitEndPos.Back;
            this.EndPos = ExitEndPos.Front;
        }
    }

    public class Track {
        public string TrackNumber { get; set; }
    }
}
