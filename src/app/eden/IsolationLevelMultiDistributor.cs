using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace jp.torlatix.app.eden
{
	public class IsolationLevelMultiDistributor : IMultiValueConverter
	{
		/// <summary>
		/// Only the first bound value is read; it must be a boxed int, or the cast throws.
		/// </summary>
		public object Convert(object[] value, Type targetType, object parameter,
				System.Globalization.CultureInfo culture)
		{
			int index = (int)value[0];
			return index;
		}

		public object[] ConvertBack(object value, Type[] targetType,
				object parameter, System.Globalization.CultureInfo culture)
		{
			// The same int is sent back to both sources, so two bindings stay in step.
			int index = (int)value;
			return new object[] { index, index };
		}
	}
}
