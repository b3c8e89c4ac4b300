/*
 * Holds one text in three forms (kanji, kana and English), each serialized as its own XML element.
 * A property setter calls the base OnPropertyChanged only when the new string differs from the
 * stored one. Copy builds an independent instance by assigning the fields directly, while
 * ApplyAlias overlays non-empty alias values through the setters, so only the parts that actually
 * change raise notifications.
 */
using System;
using System.Xml.Serialization;
using PelveDor.NextStation;

namespace PelveDor.NextStation.Data
{
    /// <summary>
    /// 表示言語ごとのテキスト(漢字、かな、英語)を表します。
    /// </summary>
    public class MultiLanguageText : NextStationData
    {
        #region メンバ変数

        /// <summary>
        /// Backing fields that Copy and ApplyAlias read directly, skipping the property setters.
        /// </summary>
        protected string kanji;

        protected string hiragana;

        protected string english;

        #endregion

        #region プロパティ

        /// <summary>
        /// 漢字のテキストを指定します。
        /// </summary>
        [XmlElement("Kanji")]
        public string Kanji
        {
            get { return kanji; }
            set {
                // String inequality compares values, so assigning an equal string raises no
                // notification.
                if (kanji != value) {
                    kanji = value;
                    OnPropertyChanged("Kanji");
                }
            }
        }

        /// <summary>
        /// かなのテキストを指定します。
        /// </summary>
        [XmlElement("Hiragana")]
        public string Hiragana
        {
            get { return hiragana; }
            set {
                if (hiragana != value) {
                    hiragana = value;
                    OnPropertyChanged("Hiragana");
                }
            }
        }

        /// <summary>
        /// 英語のテキストを指定します。
        /// </summary>
        [XmlElement("English")]
        public string English
        {
            get { return english; }
            set {
                if (english != value) {
                    english = value;
                    OnPropertyChanged("English");
                }
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 指定したインスタンスと、新たに割り当てたオブジェクト間で同一の値を持つインスタンスを作成します。
        /// </summary>
        /// <param name="source">コピー元となる値。</param>
        internal static MultiLanguageText Copy(MultiLanguageText source)
        {
            // A null source throws, whereas ApplyAlias silently ignores a null alias.
            if (source == null) {
                throw new ArgumentNullException();
            }

            // The initializer sets fields, not properties, so building the copy raises no change
            // notifications.
            return new MultiLanguageText {
                kanji = source.kanji,
                hiragana = source.hiragana,
                english = source.english,
            };
        }
        
        /// <summary>
        /// このテキストにエイリアスを適用します。
        /// </summary>
        /// <param name="alias">エイリアスとして使用するテキスト情報。</param>
        internal void ApplyAlias(MultiLanguageText alias)
        {
            if (alias == null) {
                return;
            }

            // A null or empty alias part keeps the current text. For example, an alias with Kanji
            // "" and English "X" leaves Kanji as it is and sets English to "X"; Kanji raises
            // nothing because the setter sees an unchanged value.
            this.Kanji = string.IsNullOrEmpty(alias.kanji) ? this.kanji : alias.kanji;
            this.Hiragana = string.IsNullOrEmpty(alias.hiragana) ? this.hiragana : alias.hiragana;
            this.English = string.IsNullOrEmpty(alias.english) ? this.english : alias.english;
        }

        #endregion
    }
}
