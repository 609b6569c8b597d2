// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
namespace Sgry.Azuki
{
	/// <summary>
	/// The class of a character, set by a highlighter and used to pick its colour.
	/// </summary>
	public enum CharClass
	{
		Normal = 0,
		Keyword,
		Keyword2,
		Entity,
		Selecter,
		Attribute,
		AttributeValue,
		Comment,
		String
	}
}
