using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Data;
using System.Windows.Threading;
using System.Globalization;

namespace PelveDor.NextStation.Converter
{
	/// <summary>
	/// Multi-binding converter giving the drawn length of an exit marker from the car count and the
	/// start and end positions of the marker.
	/// </summary>
	public class ExitLengthConverter :IMultiValueConverter
	{
		#region IMultiValueConverter メンバ
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) 
		{
			double[] param = parameter as double[];
			byte p = (byte)values[0];
			ExitEndPos st = (ExitEndPos)values[1];
			ExitEndPos ed = (ExitEndPos)values[2];
			double width = param[0];
			double eral = param[1];
			double eroff = 0;
			double stoff = 0;
			switch (ed)
			{
				case ExitEndPos.Back:
					eroff = width - eral;
					break;
				case ExitEndPos.Center:
					eroff = width / 2 - eral / 2;
					break;
				case ExitEndPos.Border:
					// Border end adds half an arrow length, since eroff starts at zero and goes
					// negative.
					eroff -= eral / 2;
					break;
			}
			switch (st)
			{
				case ExitEndPos.Front:
					stoff = width - eral ;
					break;
				case ExitEndPos.Center:
					stoff = width / 2 - eral / 2;
					break;
				case ExitEndPos.Border:
					stoff = width - eral / 2;
					break;
			}
			// Full span is p car widths minus both trims. Example: width 100, eral 20, p 3, end
			// Back, start Front gives 300 - 80 - 80 = 140.
			return p * width - eroff - stoff;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { return null; }

		#endregion
	}
}
