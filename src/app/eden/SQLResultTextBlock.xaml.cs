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

		private static string FullPackageClassName = "jp.torlatix.app.db.SQLResultTextBlock";
		public static readonly DependencyProperty TextProperty
			= DependencyProperty.Register(FullPackageClassName, typeof(string), typeof(SQLResultTextBlock));
	}
}
