// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
using System;
using System.Collections.Generic;

namespace Sgry.Azuki
{
	public delegate void ContentChangedEventHandler(object sender, ContentChangedEventArgs e);

	/// <summary>
	/// Tells what a text change did: at Index, OldText was replaced by NewText.
	/// </summary>
	public class ContentChangedEventArgs : EventArgs
	{
		public ContentChangedEventArgs(int index, string oldText, string newText)
		{
			Index = index;
			OldText = oldText;
			NewText = newText;
		}

		public int Index { get; private set; }
		public string OldText { get; private set; }
		public string NewText { get; private set; }
	}

	/// <summary>
	/// Text with a caret and an anchor (the selection lies between them) and a
	/// character class for each character. Knows nothing of WinForms or WPF.
	/// Line ends are "\r\n", "\n" and "\r".
	/// </summary>
	public class Document
	{
		string _text = "";
		readonly List<CharClass> _classes = new List<CharClass>();
		int _caret;
		int _anchor;
		List<int> _lineHeads; // index of each line's first character; null when stale

		/// <summary>Raised after every change of the text.</summary>
		public event ContentChangedEventHandler ContentChanged;

		/// <summary>Raised after the caret or anchor was set (used by the control).</summary>
		internal event EventHandler SelectionChanged;

		/// <summary>
		/// The whole text. Setting it replaces everything and puts caret and anchor at 0.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { Edit(value ?? "", 0, _text.Length, 0); }
		}

		public int CaretIndex
		{
			get { return _caret; }
		}

		/// <summary>Gets the selection in order (begin &lt;= end).</summary>
		public void GetSelection(out int begin, out int end)
		{
			begin = Math.Min(_anchor, _caret);
			end = Math.Max(_anchor, _caret);
		}

		/// <summary>Sets anchor and caret; equal values mean no selection.</summary>
		public void SetSelection(int anchor, int caret)
		{
			CheckIndex(anchor, "anchor");
			CheckIndex(caret, "caret");
			_anchor = anchor;
			_caret = caret;
			OnSelectionChanged();
		}

		public string GetTextInRange(int begin, int end)
		{
			CheckRange(begin, end);
			return _text.Substring(begin, end - begin);
		}

		/// <summary>
		/// Replaces the range [begin, end) with text; caret and anchor both go to
		/// the end of the inserted text.
		/// </summary>
		public void Replace(string text, int begin, int end)
		{
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			CheckRange(begin, end);
			Edit(text, begin, end, begin + text.Length);
		}

		public int GetLineIndexFromCharIndex(int charIndex)
		{
			CheckIndex(charIndex, "charIndex");
			// the last line head that is <= charIndex
			int found = LineHeads.BinarySearch(charIndex);
			return (0 <= found) ? found : ~found - 1;
		}

		public int GetLineHeadIndexFromCharIndex(int charIndex)
		{
			return LineHeads[GetLineIndexFromCharIndex(charIndex)];
		}

		public void GetLineColumnIndexFromCharIndex(int charIndex, out int lineIndex, out int columnIndex)
		{
			lineIndex = GetLineIndexFromCharIndex(charIndex);
			columnIndex = charIndex - LineHeads[lineIndex];
		}

		/// <summary>
		/// Moves caret and anchor to the given place (no selection). The place
		/// must lie on that line: from its head up to, not past, its line end.
		/// </summary>
		public void SetCaretIndex(int lineIndex, int columnIndex)
		{
			if (lineIndex < 0 || LineCount <= lineIndex)
			{
				throw new ArgumentOutOfRangeException("lineIndex", lineIndex, "no such line");
			}
			int head = LineHeads[lineIndex];
			int last = (lineIndex + 1 < LineCount) ? LineHeads[lineIndex + 1] - 1 : _text.Length;
			if (columnIndex < 0 || last < head + columnIndex)
			{
				throw new ArgumentOutOfRangeException("columnIndex", columnIndex, "not on line " + lineIndex);
			}
			_anchor = _caret = head + columnIndex;
			OnSelectionChanged();
		}

		public CharClass GetCharClass(int index)
		{
			CheckCharIndex(index);
			return _classes[index];
		}

		public void SetCharClass(int index, CharClass klass)
		{
			CheckCharIndex(index);
			_classes[index] = klass;
		}

		#region Line helpers for this assembly (Actions)
		internal int LineCount
		{
			get { return LineHeads.Count; }
		}

		internal int GetLineHeadIndex(int lineIndex)
		{
			return LineHeads[lineIndex];
		}

		/// <summary>Index just past the line's last character, its line end not counted.</summary>
		internal int GetLineEndIndex(int lineIndex)
		{
			int end = (lineIndex + 1 < LineCount) ? LineHeads[lineIndex + 1] : _text.Length;
			int head = LineHeads[lineIndex];
			if (head < end && _text[end - 1] == '\n') end--;
			if (head < end && _text[end - 1] == '\r') end--;
			return end;
		}
		#endregion

		List<int> LineHeads
		{
			get
			{
				if (_lineHeads == null)
				{
					List<int> heads = new List<int>();
					heads.Add(0);
					for (int i = 0; i < _text.Length; i++)
					{
						if (_text[i] == '\r' && i + 1 < _text.Length && _text[i + 1] == '\n')
						{
							i++; // "\r\n" is one line end
						}
						if (_text[i] == '\r' || _text[i] == '\n')
						{
							heads.Add(i + 1);
						}
					}
					_lineHeads = heads;
				}
				return _lineHeads;
			}
		}

		// All text changes go through here.
		void Edit(string text, int begin, int end, int newCaret)
		{
			string oldText = _text.Substring(begin, end - begin);
			_text = _text.Substring(0, begin) + text + _text.Substring(end);
			_classes.RemoveRange(begin, end - begin);
			_classes.InsertRange(begin, new CharClass[text.Length]); // all CharClass.Normal
			_lineHeads = null;
			_anchor = _caret = newCaret;

			if (oldText != text)
			{
				ContentChangedEventHandler handler = ContentChanged;
				if (handler != null)
				{
					handler(this, new ContentChangedEventArgs(begin, oldText, text));
				}
			}
			OnSelectionChanged();
		}

		void OnSelectionChanged()
		{
			EventHandler handler = SelectionChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		void CheckIndex(int index, string name)
		{
			if (index < 0 || _text.Length < index)
			{
				throw new ArgumentOutOfRangeException(name, index, "must be from 0 to " + _text.Length);
			}
		}

		void CheckCharIndex(int index)
		{
			if (index < 0 || _text.Length <= index)
			{
				throw new ArgumentOutOfRangeException("index", index, "no character there");
			}
		}

		void CheckRange(int begin, int end)
		{
			CheckIndex(begin, "begin");
			CheckIndex(end, "end");
			if (end < begin)
			{
				throw new ArgumentOutOfRangeException("end", end, "must not be before begin (" + begin + ")");
			}
		}
	}
}
