// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
using System;
using System.Collections.Generic;

namespace Sgry.Azuki.Highlighter
{
	/// <summary>
	/// Highlights keywords (whole words), enclosures such as '...' and line
	/// highlights such as "--" to the end of the line.
	/// Scanning goes left to right: at each place line highlights are tried
	/// first, then enclosures (each in the order added), then a keyword; nothing
	/// inside a line highlight or enclosure is taken as a keyword. A word is a
	/// run of letters, digits and '_'. When several keyword sets hold a word,
	/// the set added first wins.
	/// </summary>
	public class KeywordHighlighter : IHighlighter
	{
		class KeywordSet
		{
			public HashSet<string> Words;
			public CharClass Klass;
		}

		class Enclosure
		{
			public string Open;
			public string Close; // null for a line highlight
			public CharClass Klass;
		}

		readonly List<KeywordSet> _keywordSets = new List<KeywordSet>();
		readonly List<Enclosure> _enclosures = new List<Enclosure>();
		readonly List<Enclosure> _lineHighlights = new List<Enclosure>();

		/// <summary>
		/// Adds a set of keywords. The words may come in any order.
		/// </summary>
		public void AddKeywordSet(string[] keywords, CharClass klass, bool ignoreCase)
		{
			if (keywords == null)
			{
				throw new ArgumentNullException("keywords");
			}
			HashSet<string> words = new HashSet<string>(ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal);
			foreach (string word in keywords)
			{
				if (!string.IsNullOrEmpty(word)) words.Add(word);
			}
			_keywordSets.Add(new KeywordSet { Words = words, Klass = klass });
		}

		public void ClearKeywords()
		{
			_keywordSets.Clear();
		}

		public void AddEnclosure(string openPattern, string closePattern, CharClass klass)
		{
			CheckPattern(openPattern, "openPattern");
			CheckPattern(closePattern, "closePattern");
			_enclosures.Add(new Enclosure { Open = openPattern, Close = closePattern, Klass = klass });
		}

		public void ClearEnclosures()
		{
			_enclosures.Clear();
		}

		public void AddLineHighlight(string openPattern, CharClass klass)
		{
			CheckPattern(openPattern, "openPattern");
			_lineHighlights.Add(new Enclosure { Open = openPattern, Klass = klass });
		}

		public void ClearLineHighlight()
		{
			_lineHighlights.Clear();
		}

		/// <summary>
		/// Highlights the whole document: an enclosure opened on one line can
		/// change every line after it, so the ranged overload does the same.
		/// </summary>
		public void Highlight(Document doc, ref int dirtyBegin, ref int dirtyEnd)
		{
			Highlight(doc);
			dirtyBegin = 0;
			dirtyEnd = doc.Text.Length;
		}

		public void Highlight(Document doc)
		{
			string text = doc.Text;
			for (int i = 0; i < text.Length; i++)
			{
				doc.SetCharClass(i, CharClass.Normal);
			}

			int index = 0;
			while (index < text.Length)
			{
				Enclosure line = FindAt(_lineHighlights, text, index);
				if (line != null)
				{
					int end = index;
					while (end < text.Length && text[end] != '\r' && text[end] != '\n') end++;
					Mark(doc, index, end, line.Klass);
					index = end;
					continue;
				}

				Enclosure enclosure = FindAt(_enclosures, text, index);
				if (enclosure != null)
				{
					// an enclosure never closed runs to the end of the document
					int close = text.IndexOf(enclosure.Close, index + enclosure.Open.Length, StringComparison.Ordinal);
					int end = (close < 0) ? text.Length : close + enclosure.Close.Length;
					Mark(doc, index, end, enclosure.Klass);
					index = end;
					continue;
				}

				if (IsWordChar(text[index]))
				{
					int end = index;
					while (end < text.Length && IsWordChar(text[end])) end++;
					string word = text.Substring(index, end - index);
					foreach (KeywordSet set in _keywordSets)
					{
						if (set.Words.Contains(word))
						{
							Mark(doc, index, end, set.Klass);
							break;
						}
					}
					index = end;
					continue;
				}

				index++;
			}
		}

		static Enclosure FindAt(List<Enclosure> list, string text, int index)
		{
			foreach (Enclosure e in list)
			{
				if (string.CompareOrdinal(text, index, e.Open, 0, e.Open.Length) == 0)
				{
					return e;
				}
			}
			return null;
		}

		static void Mark(Document doc, int begin, int end, CharClass klass)
		{
			for (int i = begin; i < end; i++)
			{
				doc.SetCharClass(i, klass);
			}
		}

		static bool IsWordChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		static void CheckPattern(string pattern, string name)
		{
			if (string.IsNullOrEmpty(pattern))
			{
				throw new ArgumentException("must not be empty", name);
			}
		}
	}
}
