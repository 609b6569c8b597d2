// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
namespace Sgry.Azuki.Highlighter
{
	/// <summary>
	/// Sets the CharClass of the characters of a document.
	/// </summary>
	public interface IHighlighter
	{
		/// <summary>Highlights the whole document.</summary>
		void Highlight(Document doc);

		/// <summary>
		/// Highlights at least [dirtyBegin, dirtyEnd) and widens the two to what
		/// was actually highlighted.
		/// </summary>
		void Highlight(Document doc, ref int dirtyBegin, ref int dirtyEnd);
	}
}
