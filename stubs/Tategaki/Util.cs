// 代替ライブラリ: Tategaki (NuGet で提供されていない縦書き描画ライブラリ) のうち、
// NextStation の Controls/Internal/Glyphs.cs が呼び出すメンバーだけを WPF のフォント API で実装したものです。
// 縦書き用の字形置換は行わず、縦書きでも横書きと同じグリフを返します。
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Tategaki.Logic
{
	/// <summary>
	/// フォントとグリフに関する補助メソッドを提供します。
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// インストールされているフォントファミリー名の一覧を取得します。
		/// </summary>
		public static IEnumerable<string> AvailableFonts
		{
			get { return Fonts.SystemFontFamilies.Select(f => f.Source); }
		}

		/// <summary>
		/// 指定したフォントファミリー、太さ、スタイルに対応するフォントファイルの URI を取得します。
		/// </summary>
		public static Uri GetFontUri(string fontFamilyName, FontWeight weight, FontStyle style)
		{
			return GetGlyphTypeface(fontFamilyName, weight, style).FontUri;
		}

		/// <summary>
		/// 文字列の各文字に対応するグリフインデックスを、フォントの文字マップから取得します。
		/// </summary>
		public static IEnumerable<ushort> GetIndices(string text, string fontFamilyName, bool isVertical)
		{
			var map = GetGlyphTypeface(fontFamilyName, FontWeights.Normal, FontStyles.Normal).CharacterToGlyphMap;
			for (int i = 0; i < text.Length; i++)
			{
				int codePoint = char.ConvertToUtf32(text, i);
				if (char.IsHighSurrogate(text[i])) i++;
				ushort index;
				yield return map.TryGetValue(codePoint, out index) ? index : (ushort)0;
			}
		}

		private static GlyphTypeface GetGlyphTypeface(string fontFamilyName, FontWeight weight, FontStyle style)
		{
			GlyphTypeface glyphTypeface;
			if (!new Typeface(new FontFamily(fontFamilyName), style, weight, FontStretches.Normal).TryGetGlyphTypeface(out glyphTypeface))
			{
				throw new ArgumentException("フォント " + fontFamilyName + " が見つかりません。");
			}
			return glyphTypeface;
		}
	}
}
