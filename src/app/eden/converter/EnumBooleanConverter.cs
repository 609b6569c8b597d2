/*
 * Binds an enum property to a bool, matching against the member named by ConverterParameter.
 */
using System;
using System.Windows.Data;



namespace jp.torlatix.app.eden.converter
{
	
	
	[ValueConversion(typeof(object), typeof(bool))]
	public class EnumBooleanConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			string enumValue = parameter as string;
			if (enumValue == null)
			{
				return false;
			}
			// IsDefined checks the parameter against member names, so Enum.Parse below gets a name
			// that exists; a missing parameter or null value gives false.
			if (value == null || !Enum.IsDefined(value.GetType(), enumValue))
			{
				return false;
			}
			object parameterValue = Enum.Parse(value.GetType(), enumValue);
			return value.Equals(parameterValue);
		}
		
		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			string targetValue = parameter as string;
			if (targetValue == null)
			{
				return null;
			}
			// The incoming bool is not read: write-back always yields the targetType member named
			// by the parameter.
			return Enum.Parse(targetType, targetValue);
		}
	}
}
