/*
 * A user control that exposes one bindable string property, Text.
 */
using System.Windows;
using System.Windows.Controls;

namespace jp.torlatix.app.eden
{
	public partial class SQLResultTextBlock : UserControl
	{
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// It is registered without metadata, so Text defaults to null.
		/// </summary>
		public static readonly DependencyProperty TextProperty
			= DependencyProperty.Register("Text", typeof(string), typeof(SQLResultTextBlock));
	}
}
