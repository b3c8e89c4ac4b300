using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// Information on the setting of each display group
    /// </summary>
    public class RoutineSetting
    {
        /// <summary>
        /// A short, so the range is -32768 to 32767. The unit isn't fixed here.
        /// </summary>
        [XmlAttribute]
        public short Duration { get; set; }

        //Main body information page index
        [XmlAttribute]
        public byte MainInfo { get; set; }

        //Right information page index
        [XmlAttribute]
        public byte Right { get; set; }

        //Left information page index
        [XmlAttribute]
        public byte Left { get; set; }

        //Train type reference index
        //Train name reference index
        //Service information reference index
        //Destination reference index
        [XmlAttribute]
        [DefaultValue(-1)]
        public short TrainTypeRef { get; set; }

        /// <summary>
        /// XmlSerializer omits the attribute when the value equals the DefaultValue of -1. The
        /// constructor must also set -1, or an omitted attribute would read back as 0.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(-1)]
        public short TrainNameRef { get; set; }

        [DefaultValue(-1)]
        [XmlAttribute]
        public short ServiceInfoRef { get; set; }

        [DefaultValue(-1)]
        [XmlAttribute]
        public short DestinationRef { get; set; }

        /// <summary>
        /// Reference fields start at -1 to match DefaultValue. Page indexes are bytes, so they run
        /// from 0 to 255.
        /// </summary>
        public RoutineSetting()
        {
            Duration = 0;
            MainInfo = 0;
            Right = 0;
            Left = 0;
            TrainTypeRef = -1;
            TrainNameRef = -1;
            ServiceInfoRef = -1;
            DestinationRef = -1;
        }

    }

}
