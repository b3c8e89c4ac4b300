/*
 * A titled list of transfer displays for XML, with the title written as an attribute.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    public class TransferDiaplayDefinition
    {

        #region Properties

        /// <summary>
        /// Each list entry is written as a TransferDisplay element rather than under its type name.
        /// </summary>
        [XmlArrayItem("TransferDisplay")]
        public ObservableCollection<TransferDisplayRoot> TransferDisplays { get; set; }
        [XmlAttribute]
        public string Title { get; set; }
        #endregion Properties

        public ObservableCollection<TransferDisplayRoot> GetCopy()
        {
            return new ObservableCollection<TransferDisplayRoot>();
        }
    }
}
