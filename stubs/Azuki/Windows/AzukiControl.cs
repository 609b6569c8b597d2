// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Sgry.Azuki.Highlighter;

namespace Sgry.Azuki.Windows
{
	/// <summary>
	/// A plain multi-line TextBox kept in step with a Document, both ways.
	/// It draws nothing of its own, so highlight colours are kept but not shown.
	/// </summary>
	[SupportedOSPlatform("windows")]
	public class AzukiControl : TextBox, IUserInterface
	{
		readonly Document _document = new Document();
		readonly Dictionary<Keys, ActionProc> _keyBinds = new Dictionary<Keys, ActionProc>();
		IHighlighter _highlighter;
		ColorScheme _colorScheme = ColorScheme.Default;
		bool _syncing; // true while one side is being copied to the other

		public AzukiControl()
		{
			Multiline = true;
			AcceptsTab = true;
			AcceptsReturn = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
			MaxLength = int.MaxValue;
			_document.ContentChanged += Document_ContentChanged;
			_document.SelectionChanged += Document_SelectionChanged;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Document Document
		{
			get { return _document; }
		}

		/// <summary>Run on the document after each content change, and when set.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IHighlighter Highlighter
		{
			get { return _highlighter; }
			set
			{
				_highlighter = value;
				if (_highlighter != null)
				{
					_highlighter.Highlight(_document);
				}
			}
		}

		/// <summary>Kept only: a TextBox can't colour single characters.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ColorScheme ColorScheme
		{
			get { return _colorScheme; }
			set { _colorScheme = value ?? ColorScheme.Default; }
		}

		/// <summary>The document's caret.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int CaretIndex
		{
			get { return _document.CaretIndex; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int LineHeight
		{
			get { return Font.Height; }
		}

		/// <summary>
		/// Binds an action to a key (with modifiers). A null action removes the bind.
		/// </summary>
		public void SetKeyBind(Keys keyData, ActionProc action)
		{
			if (action == null)
			{
				_keyBinds.Remove(keyData);
			}
			else
			{
				_keyBinds[keyData] = action;
			}
		}

		/// <summary>
		/// Client position of the character at index; index may be the end of the text.
		/// </summary>
		public Point GetPositionFromIndex(int index)
		{
			string text = _document.Text;
			if (index < text.Length || text.Length == 0)
			{
				return GetPositionFromCharIndex(index);
			}

			// TextBox knows no position past the last character: work it out from that one.
			char last = text[text.Length - 1];
			Point pos = GetPositionFromCharIndex(text.Length - 1);
			if (last == '\r' || last == '\n')
			{
				int head = _document.GetLineHeadIndexFromCharIndex(text.Length - 1);
				return new Point(GetPositionFromCharIndex(head).X, pos.Y + LineHeight);
			}
			Size size = TextRenderer.MeasureText(last.ToString(), Font, Size.Empty, TextFormatFlags.NoPadding);
			return new Point(pos.X + size.Width, pos.Y);
		}

		// Key binds come before the control's own key handling.
		protected override void OnKeyDown(KeyEventArgs e)
		{
			ActionProc action;
			if (_keyBinds.TryGetValue(e.KeyData, out action))
			{
				PullSelectionFromBox();
				action(this);
				PushSelectionToBox();
				e.Handled = true;
				e.SuppressKeyPress = true;
				return;
			}
			base.OnKeyDown(e);
		}

		// Bound keys and typing keys are the editor's; other Ctrl and Alt keys go on to the host.
		protected override bool IsInputKey(Keys keyData)
		{
			if (_keyBinds.ContainsKey(keyData))
			{
				return true;
			}
			if ((keyData & (Keys.Control | Keys.Alt)) != 0)
			{
				return false;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			PullSelectionFromBox();
			base.OnKeyUp(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			PullSelectionFromBox();
			base.OnMouseUp(e);
		}

		// Typing, pasting and deleting in the box reach the document here, before TextChanged is raised.
		protected override void OnTextChanged(EventArgs e)
		{
			if (!_syncing)
			{
				PullTextFromBox();
			}
			base.OnTextChanged(e);
		}

		void PullTextFromBox()
		{
			string boxText = base.Text;
			string docText = _document.Text;
			if (boxText != docText)
			{
				// replace only the part between the common head and tail
				int head = 0;
				int shorter = Math.Min(boxText.Length, docText.Length);
				while (head < shorter && boxText[head] == docText[head]) head++;
				int tail = 0;
				while (tail < shorter - head && boxText[boxText.Length - 1 - tail] == docText[docText.Length - 1 - tail]) tail++;

				_syncing = true;
				try
				{
					_document.Replace(boxText.Substring(head, boxText.Length - head - tail), head, docText.Length - tail);
				}
				finally
				{
					_syncing = false;
				}
			}
			PullSelectionFromBox();
		}

		void PullSelectionFromBox()
		{
			if (_syncing)
			{
				return;
			}
			int length = _document.Text.Length;
			int begin = Math.Min(SelectionStart, length);
			int end = Math.Min(SelectionStart + SelectionLength, length);
			int docBegin, docEnd;
			_document.GetSelection(out docBegin, out docEnd);
			if (begin == docBegin && end == docEnd)
			{
				return; // same range; keep the document's caret side
			}
			_syncing = true;
			try
			{
				_document.SetSelection(begin, end);
			}
			finally
			{
				_syncing = false;
			}
		}

		void PushSelectionToBox()
		{
			if (_syncing)
			{
				return;
			}
			_syncing = true;
			try
			{
				int begin, end;
				_document.GetSelection(out begin, out end);
				Select(begin, end - begin);
				ScrollToCaret();
			}
			finally
			{
				_syncing = false;
			}
		}

		void Document_ContentChanged(object sender, ContentChangedEventArgs e)
		{
			if (!_syncing)
			{
				// a document edit: show it in the box (the box text equals the old document text)
				_syncing = true;
				try
				{
					if (IsHandleCreated)
					{
						Select(e.Index, e.OldText.Length);
						SelectedText = e.NewText;
					}
					if (base.Text != _document.Text)
					{
						base.Text = _document.Text;
					}
				}
				finally
				{
					_syncing = false;
				}
			}

			if (_highlighter != null)
			{
				int dirtyBegin = e.Index;
				int dirtyEnd = e.Index + e.NewText.Length;
				_highlighter.Highlight(_document, ref dirtyBegin, ref dirtyEnd);
			}
		}

		void Document_SelectionChanged(object sender, EventArgs e)
		{
			PushSelectionToBox();
		}
	}
}
