/*
 * Draws a string as one WPF GlyphRun, optionally vertical, with an optional fixed per-character
 * advance and an optional outline. Font-related property changes resolve a GlyphTypeface through
 * ChangeGlyphTypeface, which keeps typefaces in a static cache shared by every instance.
 * ChangeIndices then turns the text into glyph indices, and ChangeAdvanceWidth rebuilds the
 * parallel advance, offset and caret-stop lists. MeasureOverride builds the GlyphRun from those
 * lists and sizes the control, and OnRender draws that run either as glyphs or as geometry traced
 * with the pen that OnStrokePropertiesChanged builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Tategaki.Logic;

namespace PelveDor.NextStation.Controls.Internal
{
	/// <summary>
	/// 縦書きに対応させた Glyphs クラスです。
	/// </summary>
	public class Glyphs : Control
	{
		/// <summary>
		/// <see cref="Glyphs.Text"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			nameof(Text),
			typeof(string),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				string.Empty,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				OnTextChanged));

		/// <summary>
		/// <see cref="Glyphs.IsVertical"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty IsVerticalProperty = DependencyProperty.Register(
			nameof(IsVertical),
			typeof(bool),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				OnIsVerticalChanged));

		/// <summary>
		/// <see cref="Glyphs.AdvanceWidth"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty AdvanceWidthProperty = DependencyProperty.Register(
			nameof(AdvanceWidth),
			typeof(double),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				double.NaN,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				OnIsVerticalChanged));

		/// <summary>
		/// <see cref="Glyphs.TextAlignment"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register(
			nameof(TextAlignment),
			typeof(TextAlignment),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				TextAlignment.Left,
				FrameworkPropertyMetadataOptions.AffectsArrange,
				OnTextAlignmentChanged));

		/// <summary>
		/// Off by default, which makes ChangeAdvanceWidth give the last glyph its natural font
		/// advance instead of the fixed AdvanceWidth multiplier.
		/// </summary>
		public static readonly DependencyProperty ApplyAdvanceWidthToLastCharProperty = DependencyProperty.Register(
			nameof(ApplyAdvanceWidthToLastChar),
			typeof(bool),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				OnApplyAdvanceWidthToLastCharChanged));

		/// <summary>
		/// <see cref="Glyphs.BoldSimulation"/> の依存関係プロパティを表します。
		/// </summary>
		public static readonly DependencyProperty BoldSimulationProperty = DependencyProperty.Register(
			nameof(BoldSimulation),
			typeof(bool),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				OnStyleSimulationsChanged));

		public static readonly DependencyProperty ItalicSimulationProperty = DependencyProperty.Register(
			nameof(ItalicSimulation),
			typeof(bool),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				false,
				FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsRender,
				OnStyleSimulationsChanged));

		public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
			nameof(Stroke),
			typeof(Brush),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				new SolidColorBrush(Colors.Black),
				FrameworkPropertyMetadataOptions.AffectsRender,
				OnStrokePropertiesChanged));

		/// <summary>
		/// The default of 0 keeps OnRender on the plain DrawGlyphRun path. A non-zero value can
		/// only arrive by changing this property, so its callback has built geometryPen before the
		/// outline path needs it.
		/// </summary>
		public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
			nameof(StrokeThickness),
			typeof(ushort),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				default(ushort),
				FrameworkPropertyMetadataOptions.AffectsRender,
				OnStrokePropertiesChanged));

		public static readonly DependencyProperty EnableFillProperty = DependencyProperty.Register(
			nameof(EnableFill),
			typeof(bool),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				true,
				FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// Read only in OnRender when both an outline and a fill are drawn; true paints the fill in
		/// a second pass over the stroke.
		/// </summary>
		public static readonly DependencyProperty OverFillProperty = DependencyProperty.Register(
			nameof(OverFill),
			typeof(bool),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				true,
				FrameworkPropertyMetadataOptions.AffectsRender));

		public static readonly DependencyProperty OutlineJoinProperty = DependencyProperty.Register(
			nameof(OutlineJoin),
			typeof(PenLineJoin),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				PenLineJoin.Round,
				FrameworkPropertyMetadataOptions.AffectsRender,
				OnStrokePropertiesChanged));

		public static readonly DependencyProperty OutlineMiterLimitProperty = DependencyProperty.Register(
			nameof(OutlineMiterLimit),
			typeof(double),
			typeof(Glyphs),
			new FrameworkPropertyMetadata(
				0.0,
				FrameworkPropertyMetadataOptions.AffectsRender,
				OnStrokePropertiesChanged));

		static Glyphs()
		{
			// Points the default style key at this type so a theme style keyed on Glyphs is used
			// instead of the Control default.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Glyphs), new FrameworkPropertyMetadata(typeof(Glyphs)));
		}

		/// <summary>
		/// <see cref="Glyphs"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public Glyphs()
		{
			// These lists are created once and refilled by ChangeAdvanceWidth; indices is not
			// created here and stays null until ChangeIndices runs with a resolved font.
			advanceWidths = new List<double>(16);
			offsets = new List<Point>(16);
			caretStops = new List<bool>(16);
		}

		private string fontFamilyName;
		private StyleSimulations styleSimulations;
		private GlyphTypeface typeface;
		private GlyphRun glyphRun;
		private List<ushort> indices;
		private List<double> advanceWidths;
		private List<Point> offsets;
		private List<bool> caretStops;
		private Pen geometryPen;
		/// <summary>
		/// Keyed by font URI, each list holds at most one typeface per StyleSimulations
		/// combination; being static, instances using the same font share them.
		/// </summary>
		private static Dictionary<Uri, List<GlyphTypeface>> glyphTypefaceDictionary = new Dictionary<Uri, List<GlyphTypeface>>();

		/// <inheritdoc />
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// FontFamily, FontWeight, FontStyle and FontSize belong to the base class, so their
			// changes are caught here by name. Weight and style reselect the typeface because the
			// font URI depends on them, while size only rescales the advances.
			switch (e.Property.Name)
			{
				case nameof(FontFamily): ChangeFontFamily(); break;
				case nameof(FontWeight):
				case nameof(FontStyle): ChangeFontStyle(); break;
				case nameof(FontSize): ChangeAdvanceWidth(); break;
			}
			base.OnPropertyChanged(e);
		}

		private void ChangeFontFamily()
		{
			// Candidates in priority order; the first one present in Util.AvailableFonts wins. The
			// last candidate is the first available font itself, so a match exists whenever that
			// collection is non-empty; if it is empty, First() throws while the array is built.
			var fontFamilyNames = new string[]
			{
				// 適用するフォントの候補 (優先度順)
				this.FontFamily.Source,
				SystemFonts.MessageFontFamily.Source,
				"Meiryo UI",
				"Meiryo",
				Util.AvailableFonts.First(),
			};
			this.ChangeGlyphTypeface(fontFamilyNames.First(p => Util.AvailableFonts.Contains(p)));
		}

		private void ChangeGlyphTypeface(string fontFamilyName)
		{
			if (!string.IsNullOrEmpty(fontFamilyName))
			{
				var uri = Util.GetFontUri(fontFamilyName, this.FontWeight, this.FontStyle);

				// GlyphTypeface の取得 or 作成
				if (glyphTypefaceDictionary.ContainsKey(uri))
				{
					// A cached typeface is reused only when its StyleSimulations match the current
					// flags; otherwise a new one is created and appended to the same URI's list.
					var tempTypeface = glyphTypefaceDictionary[uri].Find(tf => tf.StyleSimulations == styleSimulations);
					if (tempTypeface is null)
					{
						// If the GlyphTypeface constructor throws, the method returns without
						// changing typeface or fontFamilyName and without recomputing indices, so
						// the previous font and glyph lists stay in place.
						try
						{
							tempTypeface = new GlyphTypeface(uri, styleSimulations);
							if (tempTypeface != null)
							{
								glyphTypefaceDictionary[uri].Add(tempTypeface);
                                typeface = tempTypeface;
								this.fontFamilyName = fontFamilyName;
							}
						}
						catch { return; }
					}
					else
					{
                        typeface = tempTypeface;
                        this.fontFamilyName = fontFamilyName;
					}
				}
				else
				{
					try
					{
						var tempTypeface = new GlyphTypeface(uri, styleSimulations);
						if (tempTypeface != null)
						{
							glyphTypefaceDictionary.Add(uri, new List<GlyphTypeface> { tempTypeface });
                            typeface = tempTypeface;
							this.fontFamilyName = fontFamilyName;
						}
					}
					catch { return; }
				}

				// 他の処理系を再計算
				this.ChangeIndices();
			}
		}

		/// <summary>
		/// Reuses the family name already resolved; while none has been resolved the name is null
		/// and ChangeGlyphTypeface does nothing.
		/// </summary>
		private void ChangeFontStyle()
		{
			this.ChangeGlyphTypeface(this.fontFamilyName);
		}

		private void ChangeStyleSimulations()
		{
			// Rebuilt from None each time so clearing a flag also drops it; for example Bold true
			// and Italic false gives BoldSimulation alone.
			styleSimulations = StyleSimulations.None;
			styleSimulations |= (this.BoldSimulation ? StyleSimulations.BoldSimulation : default);
			styleSimulations |= (this.ItalicSimulation ? StyleSimulations.ItalicSimulation : default);

			// Simulations are part of the cache match in ChangeGlyphTypeface, so reselecting picks
			// or creates the typeface for the new combination.
			this.ChangeGlyphTypeface(this.fontFamilyName);
		}

		private void ChangeTextAlignment()
		{
		}

		private void ChangeAdvanceWidth()
		{
			if (this.indices != null && typeface != null)
			{
				this.advanceWidths.Clear();
				this.offsets.Clear();
				this.caretStops.Clear();

				foreach (var index in this.indices)
				{
					// NaN or infinite AdvanceWidth means the font's own advance, which
					// GlyphTypeface gives in em units; any other value is a percentage of the em.
					// At FontSize 20, a natural advance of 0.5 gives 10, while AdvanceWidth 150
					// gives every glyph 1.5 × 20 = 30.
					var advanceWidth = (double.IsNaN(this.AdvanceWidth) || double.IsInfinity(this.AdvanceWidth)
						? GetAdvanceWidth(typeface, index, this.IsVertical)
						: (this.AdvanceWidth / 100));

					this.advanceWidths.Add(advanceWidth * this.FontSize);
					this.offsets.Add(GetOffset(typeface, index, this.IsVertical));
					this.caretStops.Add(true);
				}

				// With a fixed multiplier and ApplyAdvanceWidthToLastChar off, the last glyph gets
				// its natural advance back, so three glyphs at 150% and size 20 get 30, 30 and
				// natural × 20.
				if (!double.IsNaN(this.AdvanceWidth) && !double.IsInfinity(this.AdvanceWidth) && this.advanceWidths.Count > 0 && !this.ApplyAdvanceWidthToLastChar)
				{
					this.advanceWidths[this.advanceWidths.Count - 1] = (GetAdvanceWidth(typeface, this.indices[this.indices.Count - 1], this.IsVertical) * this.FontSize);
				}

				// The extra stop leaves caretStops one longer than the glyph list, one entry per
				// glyph boundary including the end.
				this.caretStops.Add(true);
			}
		}

		private void ChangeIndices()
		{
			if (!string.IsNullOrEmpty(this.fontFamilyName))
			{
				// Empty or null text becomes a single space so indices is not empty and
				// MeasureOverride still builds a run.
				var text = string.IsNullOrEmpty(this.Text) ? " " : this.Text;
				this.indices = Util.GetIndices(text, this.fontFamilyName, this.IsVertical).ToList();
				this.ChangeAdvanceWidth();
			}
		}

		/// <inheritdoc />
		protected override Size MeasureOverride(Size constraint)
		{
			// indices stays null until a font has been resolved; until then nothing is measured.
			if (this.indices != null && this.indices.Count > 0)
			{
				// This first run sits at the origin only to learn how far the glyphs rise above
				// the baseline; the alignment box's Y is negative above it, so ascender is its
				// negation.
				this.glyphRun = new GlyphRun(typeface, 0, this.IsVertical, this.FontSize, this.indices, default(Point), this.advanceWidths, this.offsets, null, string.Empty, null, this.caretStops, XmlLanguage.Empty);
				Rect temporaryRect = this.glyphRun.ComputeAlignmentBox();
				var ascender = -temporaryRect.Y;
				// Rebuilt with the baseline moved down by the ascender so the tops of the glyphs
				// land at y = 0 inside the control.
				this.glyphRun = new GlyphRun(typeface, 0, this.IsVertical, this.FontSize, this.indices, new Point(0, ascender), this.advanceWidths, this.offsets, null, string.Empty, null, this.caretStops, XmlLanguage.Empty);

				temporaryRect = this.glyphRun.ComputeAlignmentBox();
				// The box is shifted by the same amount to match the moved baseline; with Y = -16
				// and height 20 it ends at Top 0 and Bottom 20, giving a desired height of 20.
				temporaryRect.Offset(0, ascender);

				return new Size(Math.Max(0, temporaryRect.Right), Math.Max(0, temporaryRect.Bottom));
			}
			else
			{
				return default;
			}
		}

		/// <inheritdoc />
		protected override void OnRender(DrawingContext drawingContext)
		{
			if (this.glyphRun == null) return;

			// With no outline, the run is drawn as glyphs with Foreground, and Stroke, EnableFill
			// and OverFill have no effect.
			if (this.StrokeThickness == 0)
			{
				drawingContext.DrawGlyphRun(this.Foreground, this.glyphRun);
			}
			else
			{
				var geometry = this.glyphRun.BuildGeometry();

				if (this.EnableFill)
				{
					// Outline first and fill second, so the fill covers the inner half of the
					// stroke.
					if (this.OverFill)
					{
						drawingContext.DrawGeometry(null, this.geometryPen, geometry);
						drawingContext.DrawGeometry(this.Foreground, null, geometry);
					}
					else
					{
						// A single DrawGeometry call paints the fill and then the pen, so the
						// whole stroke lies over the fill.
						drawingContext.DrawGeometry(this.Foreground, this.geometryPen, geometry);
					}
				}
				else
				{
					drawingContext.DrawGeometry(null, this.geometryPen, geometry);
				}
			}
		}

		/// <summary>
		/// 描画される文字列を取得または設定します。
		/// </summary>
		public string Text
		{
			get { return (string)this.GetValue(TextProperty); }
			set { this.SetValue(TextProperty, value); }
		}

		/// <summary>
		/// 縦書きにするかどうかを取得または設定します。
		/// </summary>
		public bool IsVertical
		{
			get { return (bool)this.GetValue(IsVerticalProperty); }
			set { this.SetValue(IsVerticalProperty, value); }
		}

		/// <summary>
		/// 送り幅の倍率 (1文字サイズに対して) を取得または設定します。
		/// 無効な値を指定している場合、または指定していない場合は通常通りの描画になります。
		/// </summary>
		public double AdvanceWidth
		{
			get { return (double)this.GetValue(AdvanceWidthProperty); }
			set { this.SetValue(AdvanceWidthProperty, value); }
		}

		/// <summary>
		/// 描画位置の水平方向の基準を取得または設定します。
		/// </summary>
		public TextAlignment TextAlignment
		{
			get { return (TextAlignment)this.GetValue(TextAlignmentProperty); }
			set { this.SetValue(TextAlignmentProperty, value); }
		}

		/// <summary>
		/// <see cref="Glyphs.AdvanceWidth"/>
		/// </summary>
		public bool ApplyAdvanceWidthToLastChar
		{
			get { return (bool)this.GetValue(ApplyAdvanceWidthToLastCharProperty); }
			set { this.SetValue(ApplyAdvanceWidthToLastCharProperty, value); }
		}

		/// <summary>
		/// ボールドスタイルがない場合に擬似ボールド効果を適用するかどうかを取得または設定します。
		/// </summary>
		public bool BoldSimulation
		{
			get { return (bool)this.GetValue(BoldSimulationProperty); }
			set { this.SetValue(BoldSimulationProperty, value); }
		}

		/// <summary>
		/// イタリックスタイルがない場合に疑似イタリック効果を適用するかどうかを取得または設定します。
		/// </summary>
		public bool ItalicSimulation
		{
			get { return (bool)this.GetValue(ItalicSimulationProperty); }
			set { this.SetValue(ItalicSimulationProperty, value); }
		}

		/// <summary>
		/// 文字列のアウトラインを描画する時に使用する Brush を取得または設定します。
		/// </summary>
		public Brush Stroke
		{
			get { return (Brush)this.GetValue(StrokeProperty); }
			set { this.SetValue(StrokeProperty, value); }
		}

		/// <summary>
		/// アウトラインの幅を取得または設定します。
		/// </summary>
		public ushort StrokeThickness
		{
			get { return (ushort)this.GetValue(StrokeThicknessProperty); }
			set { this.SetValue(StrokeThicknessProperty, value); }
		}

		/// <summary>
		/// 文字列の塗りつぶしを実施するかどうかを取得または設定します。
		/// </summary>
		public bool EnableFill
		{
			get { return (bool)this.GetValue(EnableFillProperty); }
			set { this.SetValue(EnableFillProperty, value); }
		}

		/// <summary>
		/// 文字列の塗りつぶしをアウトラインの上に実施するかどうかを取得または設定します。
		/// </summary>
		public bool OverFill
		{
			get { return (bool)this.GetValue(OverFillProperty); }
			set { this.SetValue(OverFillProperty, value); }
		}

		/// <summary>
		/// アウトラインの結合方法を取得または設定します。
		/// </summary>
		public PenLineJoin OutlineJoin
		{
			get { return (PenLineJoin)this.GetValue(OutlineJoinProperty); }
			set { this.SetValue(OutlineJoinProperty, value); }
		}

		/// <summary>
		/// アウトラインの最大マイター長を取得または設定します。
		/// </summary>
		public double OutlineMiterLimit
		{
			get { return (double)this.GetValue(OutlineMiterLimitProperty); }
			set { this.SetValue(OutlineMiterLimitProperty, value); }
		}

		/// <summary>
		/// sideways selects the vertical advance table; both tables are indexed by glyph index and
		/// given in em units.
		/// </summary>
		private static double GetAdvanceWidth(GlyphTypeface glyphTypeface, ushort glyphIndex, bool sideways)
		{
			if (!sideways)
			{
				return glyphTypeface.AdvanceWidths[glyphIndex];
			}
			else
			{
				return glyphTypeface.AdvanceHeights[glyphIndex];
			}
		}

		/// <summary>
		/// Vertical runs take the top bearing as x and the right bearing as y; horizontal runs take
		/// the left and top bearings.
		/// </summary>
		private static Point GetOffset(GlyphTypeface glyphTypeface, ushort glyphIndex, bool sideways)
		{
			var x = sideways ? glyphTypeface.TopSideBearings[glyphIndex] : glyphTypeface.LeftSideBearings[glyphIndex];
			var y = sideways ? glyphTypeface.RightSideBearings[glyphIndex] : glyphTypeface.TopSideBearings[glyphIndex];

			return new Point(x, y);
		}

		private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Glyphs).ChangeIndices();

		/// <summary>
		/// Also registered for AdvanceWidth, so changing the multiplier reruns the index mapping as
		/// well as the advances.
		/// </summary>
		private static void OnIsVerticalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Glyphs).ChangeIndices();

		private static void OnTextAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Glyphs).ChangeTextAlignment();

		private static void OnFontFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Glyphs).ChangeFontFamily();

		private static void OnStyleSimulationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Glyphs).ChangeStyleSimulations();

		private static void OnApplyAdvanceWidthToLastCharChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => (d as Glyphs).ChangeAdvanceWidth();

		private static void OnStrokePropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var s = d as Glyphs;
			// The pen is rebuilt whenever Stroke, StrokeThickness, OutlineJoin or OutlineMiterLimit
			// change.
			s.geometryPen = new Pen(s.Stroke, s.StrokeThickness);
			s.geometryPen.LineJoin = s.OutlineJoin;
			// MiterLimit is copied only for a Miter join; other joins keep the Pen default.
			if (s.geometryPen.LineJoin == PenLineJoin.Miter)
			{
				s.geometryPen.MiterLimit = s.OutlineMiterLimit;
			}
		}
	}
}
