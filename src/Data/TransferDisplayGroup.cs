/*
 * Describes a nested layout of transfer guide entries: a group holds sub-groups and display lines,
 * each placed in a grid cell inherited from TransferDisplayGridContent. Each display line points
 * by Ref to one of the station's transfer lines. Line.ApplyAdditionalStationInfo resolves that
 * reference into LineInfo, and ActiveIcon picks one icon of the resolved line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 乗換案内表示グループを表します。
    /// </summary>
    public class TransferDisplayGroup : TransferDisplayGridContent
    {
        [System.Xml.Serialization.XmlAttribute]
        public Orientation Orientation { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public byte Rows { get; set; }

        [System.Xml.Serialization.XmlAttribute]
        public byte Columns { get; set; }

        [System.Xml.Serialization.XmlElement("LineGroup")]
        public List<TransferDisplayGroup> Groups { get; set; }

        [System.Xml.Serialization.XmlElement("Line")]
        public List<TransferDisplayLine> Lines { get; set; }
        
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TransferDisplayGroup()
        {
            // Both lists start empty, so the Groups.Count check in Line works when the XML has no
            // LineGroup or Line elements.
            Groups = new List<TransferDisplayGroup>();
            Lines = new List<TransferDisplayLine>();
        }
    }

    /// <summary>
    /// 乗換案内表示路線を表します。
    /// </summary>
    public class TransferDisplayLine : TransferDisplayGridContent
    {
        /// <summary>
        /// Index into the station's Transfer.Lines; values past the end leave LineInfo unresolved.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public byte Ref;

        [System.Xml.Serialization.XmlAttribute]
        public byte IconRef;

        [System.Xml.Serialization.XmlElement]
        public MultiLanguageText Alias { get; set; }
        
        /// <summary>路線情報への参照を取得または設定します。</summary>
        [System.Xml.Serialization.XmlIgnore]
        public TransferLine LineInfo { get; set; }
        
        /// <summary>
        /// An IconRef past the end falls back to the first icon, or to null when there are none;
        /// with two icons, IconRef 5 yields Icons[0].
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TransferLineIcon ActiveIcon => 
            (IconRef >= LineInfo.Icons.Count) ? LineInfo.Icons.FirstOrDefault() : LineInfo.Icons[IconRef];
    }
}
