/*
 * Holds the name and icons of a line shown in the transfer guide. Its colours are read from XML as
 * separate ARGB bytes and turned into WPF brushes for display. Copy makes a per-display duplicate
 * of a line entry, so each display line holds its own object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using PelveDor.NextStation.Data;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 乗換案内表示で使用する、路線に関する情報を表します。
    /// </summary>
    public class TransferLine : MultiLanguageText
    {
        /// <summary>路線のアイコンを取得または設定します。</summary>
        [System.Xml.Serialization.XmlArrayItem("Icon")]
        public List<TransferLineIcon> Icons { get; set; }
        
        internal static TransferLine Copy(TransferLine source)
        {
            // A null source throws instead of producing an empty line.
            if (source == null) throw new ArgumentNullException();
            // The three text fields are copied into a new object, but Icons is the same list
            // instance, so adding or removing icons through the copy also changes the source.
            return new TransferLine
            {
                kanji = source.kanji,
                hiragana = source.hiragana,
                english = source.english,
                Icons = source.Icons
            };
        }
    }

    /// <summary>
    /// 乗換案内表示で使用する、路線のアイコンを表します。
    /// </summary>
    public class TransferLineIcon
    {
        /// <summary>アイコン種別を取得または設定します。</summary>
        [System.Xml.Serialization.XmlAttribute("Type")]
        public LineIconKey IconType { get; set; }

        [System.Xml.Serialization.XmlAttribute("LineLetter")]
        public string LineLetter { get; set; }

        /// <summary>路線の主となる色を取得または設定します。</summary>
        [System.Xml.Serialization.XmlElement("LineColor")]
        public LineColor PrimaryLineColor;

        /// <summary>路線の副となる色を取得または設定します。</summary>
        [System.Xml.Serialization.XmlElement("SecondaryLineColor")]
        public LineColor SecondaryLineColor;

        /// <summary>
        /// A new brush is created on every read from the current colour values, so later changes to
        /// PrimaryLineColor show up on the next read.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Brush LineColor => new SolidColorBrush(PrimaryLineColor.Color);

        [System.Xml.Serialization.XmlIgnore]
        public Brush LineColor2 => new SolidColorBrush(SecondaryLineColor.Color);

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public TransferLineIcon()
        {
            // Without colour elements in the XML, the primary colour is opaque white and the
            // secondary one is fully transparent, since the first argument is alpha.
            PrimaryLineColor = new LineColor(255, 255, 255, 255);
            SecondaryLineColor = new LineColor(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// 路線の色を表します。
    /// </summary>
    public struct LineColor
    {
        /// <summary>
        /// Each channel is a byte from 0 to 255 stored as its own XML attribute and passed to
        /// Color.FromArgb in alpha, red, green, blue order.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public byte Alpha;

        [System.Xml.Serialization.XmlAttribute]
        public byte Red;

        [System.Xml.Serialization.XmlAttribute]
        public byte Green;

        [System.Xml.Serialization.XmlAttribute]
        public byte Blue;

        public LineColor(byte alpha, byte red, byte green, byte blue)
        {
            Alpha = alpha;
            Red = red;
            Green = green;
            Blue = blue;
        }

        /// <summary>カラーを取得します。</summary>
        public Color Color => Color.FromArgb(Alpha, Red, Green, Blue);
    }
}
