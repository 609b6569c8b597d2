/*
 * Negates a double in both directions, so ConvertBack undoes Convert: 1.5 becomes -1.5 and back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace jp.torlatix.app.eden
{
	[ValueConversionAttribute(typeof(double), typeof(double))]
	public class ReverseDoubleSignConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
				System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed double; an int or null makes this cast throw.
			double d = (double)value;
			return -d;
		}

		public object ConvertBack(object value, Type targetType,
				object parameter, System.Globalization.CultureInfo culture)
		{
			double d = (double)value;
			return -d;
		}
	}
}
