/*
 * Holds one display group's settings read from XML attributes: a duration, three page indices and
 * four train-information references, where a negative reference means unset. Each reference getter
 * returns the group's own value when it is zero or more, and otherwise the value copied from the
 * previous group by ApplyTrainInfo. Groups must be linked in order from first to last, because
 * ApplyTrainInfo copies the previous group's resolved values, so a setting carries forward through
 * later groups that leave it unset.
 */
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// Information on the setting of each display group
    /// </summary>
    public class RoutineInfo
    {
        [XmlAttribute]
        public short Duration { get; set; }

        //Main body information page index
        [XmlAttribute]
        public byte Main { get; set; }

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
        public short TrainTypeRef { get { return Resolve(trainTypeRef, previousTrainTypeRef); } set { trainTypeRef = value; } }

        /// <summary>
        /// Because the getters return resolved values, serializing a group after ApplyTrainInfo
        /// writes inherited references as if the file had set them.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(-1)]
        public short TrainNameRef { get { return Resolve(trainNameRef, previousTrainNameRef); } set { trainNameRef = value; } }

        [DefaultValue(-1)]
        [XmlAttribute]
        public short ServiceInfoRef { get { return Resolve(serviceInfoRef, previousServiceInfoRef); } set { serviceInfoRef = value; } }

        [DefaultValue(-1)]
        [XmlAttribute]
        public short DestinationRef { get { return Resolve(destinationRef, previousDestinationRef); } set { destinationRef = value; } }

        // ファイルに書かれた参照と、前の表示定義から引き継いだ参照
        short trainTypeRef, trainNameRef, serviceInfoRef, destinationRef;
        /// <summary>
        /// These start at -1, so before ApplyTrainInfo runs, an unset reference reads as -1.
        /// </summary>
        short previousTrainTypeRef = -1, previousTrainNameRef = -1, previousServiceInfoRef = -1, previousDestinationRef = -1;

        /// <summary>
        /// この表示定義自身が列車情報の参照を1つ以上設定しているかどうかを取得します。
        /// </summary>
        [XmlIgnore]
        public bool HasValueChange
        {
            // This reads the raw fields, so inherited values do not count: a group whose four
            // attributes are all -1 gives false even after it inherits a train type of 3.
            get { return trainTypeRef >= 0 || trainNameRef >= 0 || serviceInfoRef >= 0 || destinationRef >= 0; }
        }

        /// <summary>
        /// この表示定義が設定していない参照に、前の表示定義の参照を引き継ぎます。ファイルに書かれた参照は変わりません。
        /// </summary>
        /// <param name="previous">前の表示定義</param>
        public void ApplyTrainInfo(RoutineInfo previous)
        {
            // A later call replaces all four inherited values with those of the new previous
            // group.
            previousTrainTypeRef = previous.TrainTypeRef;
            previousTrainNameRef = previous.TrainNameRef;
            previousServiceInfoRef = previous.ServiceInfoRef;
            previousDestinationRef = previous.DestinationRef;
        }

        private static short Resolve(short own, short previous)
        {
            // Any negative value counts as unset, not only -1: an own value of -1 with a previous
            // value of 4 gives 4, while an own value of 0 gives 0.
            return own >= 0 ? own : previous;
        }

        public RoutineInfo()
        {
            Duration = 0;
            Main = 0;
            Right = 0;
            Left = 0;
            TrainTypeRef = -1;
            TrainNameRef = -1;
            ServiceInfoRef = -1;
            DestinationRef = -1;
        }

    }

}
