/*
 * One ODBC data source read from the registry: DSN name and driver.
 */
namespace jp.torlatix.app.eden
{
	public class ODBCSetting
	{
		public string DSN { get; set; }
		public string Driver { get; set; }
	}
}
