using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 駅の名称を多言語・特定地域条件で表します。
    /// </summary>
    public class StationName : MultiLanguageText
    {
        /// <summary>名称を表示する条件を特定の地域モードに制限します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public OptionalAreaMode TargetMode { get; set; }
    }
}
