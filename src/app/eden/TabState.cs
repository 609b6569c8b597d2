/*
 * An enumeration of three tab states, numbered 0 to 2 by default.
 */
using System.Windows;

namespace jp.torlatix.app.eden
{
	public enum TabState
	{
		OnlyTab,
		UnlinkWithFile,
		LinkedWithFile,
	}
}
