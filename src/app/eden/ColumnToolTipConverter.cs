/*
 * Formats a Column as a tooltip string of bracketed fields for type, size and nullability,
 * skipping any field that is empty or has no value and separating the rest with single spaces.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using jp.torlatix.sql;
using jp.torlatix.app;

namespace jp.torlatix.app.eden
{
	[ValueConversionAttribute(typeof(Column), typeof(string))]
	public class ColumnToolTipConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value == null)
				return "";
			// A value that is not a Column makes this cast throw; null is already handled above.
			var column = (Column)value;
			var sb = new StringBuilder();
			if (column.Type != "")
				sb.Append("[タイプ:" + column.Type + "]");
			if (column.Size.HasValue)
			{
				// The separator is added only when an earlier field was written, so the result
				// never starts with a space.
				if (sb.Length > 0)
					sb.Append(" ");
				// For example, Type "INT", Size 4 and an empty isNullable give two bracketed
				// fields joined by one space.
				sb.Append("[サイズ:" + column.Size + "]");
			}
			if (column.isNullable != "")
			{
				if (sb.Length > 0)
					sb.Append(" ");
				sb.Append("[NULL許可:" + column.isNullable + "]");
			}
			return sb.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The conversion is one-way; any write-back from the target throws.
			throw new Exception("列情報変換は逆変換できません。");
		}
	}
}
