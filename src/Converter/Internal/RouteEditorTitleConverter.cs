using System;
using System.Windows.Data;
using PelveDor.NextStation.Model;

namespace PelveDor.NextStation.Converter.Internal
{
	/// <summary>
	/// RouteEditor.RouteList用の値変換器。
	/// </summary>
	public class RouteEditorTitleConverter : IValueConverter
	{
		/// <summary>
		/// WPFバインディングから流れてくる値を、決められた型なり形。
		/// なり値に変換します。
		/// </summary>
		/// <param name="value">変換元の値。</param>
		/// <param name="targetType">変換する型。</param>
		/// <param name="parameter">追加パラメータ。</param>
		/// <param name="culture">カルチャー情報。</param>
		/// <returns>変換された値。</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A value that is null, empty or not a string at all shows as "新規", so a route without
			// a title still has a visible label in the list.
			if (string.IsNullOrEmpty(value as string))
			{
				return "新規";
			}

			return value;
		}

		/// <summary>
		/// 変換後の値を変換前の型に戻します。この変換器では対応していません。
		/// </summary>
		/// <param name="value">変換後の値。</param>
		/// <param name="targetType">変換前の型。</param>
		/// <param name="parameter">追加パラメータ。</param>
		/// <param name="culture">カルチャー情報。</param>
		/// <returns>変換前の値。</returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// This converter is one-way only, so a binding that writes back through it throws.
			throw new NotSupportedException();
		}
	}
}
