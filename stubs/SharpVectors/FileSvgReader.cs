// 代替ライブラリ: SharpVectors (NuGet で提供されていない SVG 描画ライブラリ) のうち、
// NextStation の Controls/SvgPresenter.cs が呼び出すメンバーだけを持つものです。
// SVG の描画は行いません。Read はファイルを読み、画像の大きさを持つ何も描かない Drawing を返します。
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using SharpVectors.Renderers.Wpf;

namespace SharpVectors.Renderers.Wpf
{
	/// <summary>
	/// 描画設定を表します。
	/// </summary>
	public class WpfDrawingSettings
	{
		/// <summary>
		/// 実行時情報を描画結果に含めるかどうかを取得または設定します。
		/// </summary>
		public bool IncludeRuntime { get; set; }
	}
}

namespace SharpVectors.Converters
{
	/// <summary>
	/// SVG ファイルを読み込み、<see cref="Drawing"/> を作成します。
	/// </summary>
	public class FileSvgReader : IDisposable
	{
		public FileSvgReader(bool saveXaml, bool saveZaml, DirectoryInfo workingDir, WpfDrawingSettings settings)
		{
		}

		/// <summary>
		/// 最後に読み込んだ画像を取得します。
		/// </summary>
		public DrawingGroup Drawing { get; private set; }

		/// <summary>
		/// SVG ファイルを読み込み、ルート要素の width と height (無い場合は viewBox) の大きさを持つ Drawing を作成します。
		/// </summary>
		public DrawingGroup Read(string svgFileName)
		{
			var root = XDocument.Load(svgFileName).Root;
			var viewBox = ((string)root.Attribute("viewBox") ?? "0 0 0 0").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
			double width = Length((string)root.Attribute("width"), viewBox[2]);
			double height = Length((string)root.Attribute("height"), viewBox[3]);

			var group = new DrawingGroup();
			group.Children.Add(new GeometryDrawing(null, null, new RectangleGeometry(new Rect(0, 0, width, height))));
			group.Freeze();
			this.Drawing = group;
			return group;
		}

		private static double Length(string value, string fallback)
		{
			var number = new string((value ?? fallback).TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
			return double.Parse(number.Length > 0 ? number : "0", CultureInfo.InvariantCulture);
		}

		public void Dispose()
		{
		}
	}
}
