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
			byte length = (byte)values[0];
			ExitEndPos startPos = (ExitEndPos)values[1];
			ExitEndPos endPos = (ExitEndPos)values[2];
			double width = param[0];
			double arrowLength = param[1];
			double endOffset = 0;
			double startOffset = 0;
			switch (endPos)
			{
				case ExitEndPos.Back:
					endOffset = width - arrowLength;
					break;
				case ExitEndPos.Center:
					endOffset = width / 2 - arrowLength / 2;
					break;
				case ExitEndPos.Border:
					// Border end adds half an arrow length, since endOffset starts at zero and
					// goes negative.
					endOffset -= arrowLength / 2;
					break;
			}
			switch (startPos)
			{
				case ExitEndPos.Front:
					startOffset = width - arrowLength ;
					break;
				case ExitEndPos.Center:
					startOffset = width / 2 - arrowLength / 2;
					break;
				case ExitEndPos.Border:
					startOffset = width - arrowLength / 2;
					break;
			}
			// Full span is length car widths minus both trims. Example: width 100,
			// arrowLength 20, length 3, end Back, start Front gives 300 - 80 - 80 = 140.
			return length * width - endOffset - startOffset;
		}
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { return null; }

		#endregion
	}
}
