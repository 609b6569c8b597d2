/*
 * A pass-through converter that returns values unchanged in both directions and writes each one,
 * with the binding parameter, to the console, marked "c:" for Convert and "b:" for ConvertBack.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace jp.torlatix.app.eden
{
	[ValueConversion(typeof(object), typeof(object))]
	public class ConsoleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
				System.Globalization.CultureInfo culture)
		{
			Console.WriteLine("c:" + value + ":" + parameter);
			return value;
		}

		public object ConvertBack(object value, Type targetType,
				object parameter, System.Globalization.CultureInfo culture)
		{
			Console.WriteLine("b:" + value + ":" + parameter);
			return value;
		}
	}
}
