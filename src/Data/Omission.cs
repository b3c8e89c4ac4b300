using System.Xml.Serialization;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 詳細路線図で省略する、経路上の連続した駅の区間を表します。
    /// </summary>
    public class Omission
    {
        /// <summary>省略する最初の駅の、経路上の位置を取得または設定します。</summary>
        [XmlAttribute]
        public ushort Start { get; set; }

        /// <summary>省略する最後の駅の、経路上の位置を取得または設定します。</summary>
        [XmlAttribute]
        public ushort End { get; set; }
    }
}
