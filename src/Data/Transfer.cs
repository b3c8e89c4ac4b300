/*
 * Declares the XML shape of a station's transfer guide: the transfer lines offered at the station
 * and the grid-based groups that lay them out on screen. The constructors set defaults that remain
 * whenever the matching attribute is absent from the XML. These defaults are both directions,
 * always-on use, a span of one cell, and all target languages.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 乗換案内情報を表します。
    /// </summary>
    public class Transfer
    {
        /// <summary>乗換案内の名前を取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public string Title { get; set; }

        /// <summary>乗換案内のターゲットとなる方向を取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public TargetDirection TargetDirection { get; set; }

        /// <summary>乗換案内の利用制限を取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute]
        public TransferUsingType Use { get; set; }

        /// <summary>乗換案内の路線情報を取得または設定します。</summary>
        [System.Xml.Serialization.XmlElement("Line")]
        public List<TransferLine> Lines { get; set; }
        
        [System.Xml.Serialization.XmlIgnore]
        public ObservableCollection<TransferDisplayRoot> LineGroups { get; set; }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public Transfer()
        {
            // These defaults stand when the XML omits TargetDirection or Use, because the
            // serializer only overwrites attributes that are present.
            TargetDirection = TargetDirection.Both;
            Use = TransferUsingType.Always;
        }
    }

    /// <summary>
    /// 乗換案内表示で使用する、グリッドの行列・行数・列数を含む情報を表します。
    /// </summary>
    public class TransferDisplayGridContent
    {
        [System.Xml.Serialization.XmlAttribute]
        public byte Row { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public byte Column { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public byte RowSpan { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public byte ColumnSpan { get; set; }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TransferDisplayGridContent()
        {
            // A cell occupies one row and one column unless the XML gives a larger span.
            RowSpan = ColumnSpan = 1;
        }
    }

    /// <summary>
    /// 表示対象を特定方面に制限する乗換案内表示を表します。
    /// </summary>
    public class TransferDisplayRoot : TransferDisplayGroup
    {
        [System.Xml.Serialization.XmlAttribute]
        public OptionalAreaMode TargetMode { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public TransferDisplayTargetLanguage TargetLanguage { get; set; }

        [System.Xml.Serialization.XmlElement]
        public MultiLanguageText Alias { get; set; }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TransferDisplayRoot()
        {
            // Without a TargetLanguage attribute, the display applies to all languages.
            TargetLanguage = TransferDisplayTargetLanguage.All;
        }
    }
}
