// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
using System.Collections.Generic;
using System.Drawing;

namespace Sgry.Azuki
{
	/// <summary>
	/// Foreground and background colours for each character class.
	/// </summary>
	public class ColorScheme
	{
		readonly Dictionary<CharClass, Color[]> _colors = new Dictionary<CharClass, Color[]>();

		/// <summary>
		/// A new scheme with black text on white for CharClass.Normal.
		/// </summary>
		public static ColorScheme Default
		{
			get
			{
				ColorScheme scheme = new ColorScheme();
				scheme.SetColor(CharClass.Normal, Color.Black, Color.White);
				return scheme;
			}
		}

		public void SetColor(CharClass klass, Color fore, Color back)
		{
			_colors[klass] = new Color[] { fore, back };
		}
	}
}
