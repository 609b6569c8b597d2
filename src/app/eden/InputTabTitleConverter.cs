/*
 * WPF value converter for tab headers: a null, non-string or empty title becomes a fixed
 * placeholder label, and any other string passes through unchanged; converting back always throws.
 */
using System;
using System.Windows.Data;

namespace jp.torlatix.app.eden
{
	[ValueConversion(typeof(string), typeof(string))]
	public class InputTabTitleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter,
				System.Globalization.CultureInfo culture)
		{
			string title = value as string;
			if (string.IsNullOrEmpty(title))
			{
				return "新規";
			}
			return title;
		}

		public object ConvertBack(object value, Type targetType,
				object parameter, System.Globalization.CultureInfo culture)
		{
			throw new Exception("タブ名変換は逆変換できません。");
		}
	}
}
