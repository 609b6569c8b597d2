/*
 * An enumeration of font targets that currently has one member.
 */
using System.Windows;

namespace jp.torlatix.app.eden.setting
{
	public enum FontFor
	{
		Editor,
	}
}
