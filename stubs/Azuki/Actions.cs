// Stand-in for the Azuki editor component (Sgry.Azuki), written for this project.
using System;

namespace Sgry.Azuki
{
	/// <summary>What an action works on.</summary>
	public interface IUserInterface
	{
		Document Document { get; }
	}

	public delegate void ActionProc(IUserInterface ui);

	/// <summary>
	/// Caret moves. Each one leaves no selection; up/down moves keep the column
	/// as far as the target line allows.
	/// </summary>
	public static class Actions
	{
		const int PageLines = 20;

		public static void MoveLeft(IUserInterface ui)
		{
			Document doc = ui.Document;
			int index = doc.CaretIndex;
			if (0 < index)
			{
				index--;
				if (IsInsideCrLf(doc.Text, index)) index--;
			}
			doc.SetSelection(index, index);
		}

		public static void MoveRight(IUserInterface ui)
		{
			Document doc = ui.Document;
			int index = doc.CaretIndex;
			if (index < doc.Text.Length)
			{
				index++;
				if (IsInsideCrLf(doc.Text, index)) index++;
			}
			doc.SetSelection(index, index);
		}

		public static void MoveUp(IUserInterface ui)
		{
			MoveLines(ui.Document, -1);
		}

		public static void MoveDown(IUserInterface ui)
		{
			MoveLines(ui.Document, 1);
		}

		public static void MovePageUp(IUserInterface ui)
		{
			MoveLines(ui.Document, -PageLines);
		}

		public static void MovePageDown(IUserInterface ui)
		{
			MoveLines(ui.Document, PageLines);
		}

		/// <summary>
		/// To the first non-blank character of the line, or to the line head
		/// when the caret is already there.
		/// </summary>
		public static void MoveToLineHeadSmart(IUserInterface ui)
		{
			Document doc = ui.Document;
			int line = doc.GetLineIndexFromCharIndex(doc.CaretIndex);
			int head = doc.GetLineHeadIndex(line);
			int end = doc.GetLineEndIndex(line);
			int firstNonBlank = head;
			while (firstNonBlank < end && (doc.Text[firstNonBlank] == ' ' || doc.Text[firstNonBlank] == '\t'))
			{
				firstNonBlank++;
			}
			int index = (doc.CaretIndex == firstNonBlank) ? head : firstNonBlank;
			doc.SetSelection(index, index);
		}

		public static void MoveToLineEnd(IUserInterface ui)
		{
			Document doc = ui.Document;
			int line = doc.GetLineIndexFromCharIndex(doc.CaretIndex);
			int index = doc.GetLineEndIndex(line);
			doc.SetSelection(index, index);
		}

		static void MoveLines(Document doc, int delta)
		{
			int line = doc.GetLineIndexFromCharIndex(doc.CaretIndex);
			int column = doc.CaretIndex - doc.GetLineHeadIndex(line);
			int target = Math.Max(0, Math.Min(doc.LineCount - 1, line + delta));
			int head = doc.GetLineHeadIndex(target);
			int index = Math.Min(head + column, doc.GetLineEndIndex(target));
			doc.SetSelection(index, index);
		}

		// true when index falls between the '\r' and '\n' of a "\r\n"
		static bool IsInsideCrLf(string text, int index)
		{
			return 0 < index && index < text.Length && text[index - 1] == '\r' && text[index] == '\n';
		}
	}
}
