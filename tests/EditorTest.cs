/*
 * Exercises completion and highlighting on a bare Azuki Document, without the text box. The
 * strategy helper sets the text and puts the caret at its end. It then registers candidates under
 * the types "SQL" and "Table" and returns a strategy that tests refresh, list and apply. The
 * completion history lives in the shared setting singleton, so the constructor clears it and the
 * rotate sets first.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Sgry.Azuki;
using jp.torlatix.app.eden.azuki;
using jp.torlatix.app.eden.complement;
using jp.torlatix.app.eden.setting;
using Xunit;

namespace jp.torlatix.app.eden.tests
{
	/// <summary>
	/// SQLTextBox がつなぐ形で、補完と強調表示を Azuki の Document の上で試す。
	/// </summary>
	public class EditorTest
	{
		/// <summary>
		/// Reused by both the completion helper and the highlighting test within one instance.
		/// </summary>
		private Document doc = new Document();
		private TorlatixDBSetting setting = TorlatixDBSetting.getInstance();

		public EditorTest()
		{
			// An empty rotate list leaves only the built-in set, which appears as "標準補完セット" in the
			// first test.
			setting.ComplementSetting.RotateSetList = new BindingList<ComplementSet>();
			setting.ComplementHistoryCandidateList.Clear();
		}

		private SphereComplementStrategy strategy(string text)
		{
			doc.Text = text;
			doc.SetCaretIndex(0, text.Length);
			var strategy = new SphereComplementStrategy();
			strategy.TargetDoc = doc;
			// These type names are the ones a ComplementSet TypeList selects.
			strategy.setCandidateList("SQL", new[] { "SET", "SELECT", "FROM" });
			strategy.setCandidateList("Table", new[] { "users", "selection" });
			return strategy;
		}

		private static string[] words(SphereComplementStrategy strategy)
		{
			return strategy.listCandidate().Select(c => c.Word).ToArray();
		}

		[Fact]
		public void completion_lists_the_typed_prefix_and_reflects_the_choice()
		{
			var complement = strategy("FROM x sel");
			setting.ComplementHistoryCandidateList.AddFirst(new Candidate() { Word = "selection", Type = "Table" });
			setting.ComplementHistoryCandidateList.AddFirst(new Candidate() { Word = "users", Type = "Table" });

			complement.refreshFirst();
			// The prefix "sel" matches SELECT regardless of case, plus the table "selection"; SET,
			// FROM and "users" do not match.
			Assert.Equal(new[] { "SELECT", "selection" }, words(complement));
			Assert.Equal("標準補完セット", complement.getComplementSetName());

			// Choosing "selection" replaces the typed "sel" and moves the caret to the end of the
			// text.
			complement.reflectComplement(complement.listCandidate()[1]);
			Assert.Equal("FROM x selection", doc.Text);
			Assert.Equal(doc.Text.Length, doc.CaretIndex);
			// The chosen word moves to the front of the history instead of being added a second
			// time.
			Assert.Equal(new[] { "selection", "users" }, setting.ComplementHistoryCandidateList.Select(c => c.Word));

			// 履歴は500件まで
			for (int i = setting.ComplementHistoryCandidateList.Count; i < 500; i++)
			{
				setting.ComplementHistoryCandidateList.AddLast(new Candidate() { Word = "word" + i, Type = "Table" });
			}
			// Once the history already holds 500 entries, adding one more keeps the count at 500.
			complement.reflectComplement(new Candidate() { Word = "SELECT", Type = "SQL" });
			Assert.Equal(500, setting.ComplementHistoryCandidateList.Count);
		}

		[Fact]
		public void completion_sets_rotate_and_follow_the_setting()
		{
			var complement = strategy("s");
			setting.ComplementSetting.RotateSetList = new BindingList<ComplementSet>()
			{
				new ComplementSet() { Name = "SQLだけ", TypeList = new BindingList<string>() { "SQL" } },
				new ComplementSet() { Name = "テーブルだけ", TypeList = new BindingList<string>() { "Table" } },
			};

			complement.refreshFirst();
			// The first rotate set allows only SQL words; with prefix "s" that leaves SELECT and
			// SET.
			Assert.Equal(new[] { "SELECT", "SET" }, words(complement));
			// Moves to the next set, where only the table "selection" starts with "s".
			complement.refreshNext();
			Assert.Equal("テーブルだけ", complement.getComplementSetName());
			Assert.Equal(new[] { "selection" }, words(complement));
			// Moving past the last set wraps around to the first.
			complement.refreshNext();
			Assert.Equal("SQLだけ", complement.getComplementSetName());
		}

		[Fact]
		public void highlighting_prefers_table_names_and_marks_comments_and_strings()
		{
			var highlighter = new SphereKeywordHighlighter();
			// SQLTextBox のコンストラクタと同じ優先順と設定
			highlighter.ApplyOrderList = new List<CharClass>() { CharClass.Entity, CharClass.Selecter, CharClass.AttributeValue, CharClass.Attribute, CharClass.Keyword, CharClass.Keyword2 };
			highlighter.addLineHighlight(CharClass.Comment, "--");
			highlighter.addEnclosure(CharClass.String, "'", "'");
			// With the case-insensitive flag, lowercase "select" also counts as a keyword; the
			// entity list has no flag, so only "user" in exactly that case matches it.
			highlighter.setKeywords(CharClass.Keyword, new[] { "SELECT", "FROM", "USER", "WHERE" }, true);
			highlighter.setKeywords(CharClass.Entity, new[] { "user" });
			doc.Text = "select * from user, USER -- where\nwhere x = 'from'";

			highlighter.Highlight(doc);

			string text = doc.Text;
			Assert.Equal(CharClass.Keyword, doc.GetCharClass(text.IndexOf("select")));
			Assert.Equal(CharClass.Entity, doc.GetCharClass(text.IndexOf("user")));
			// テーブル名は大文字小文字を区別する
			Assert.Equal(CharClass.Keyword, doc.GetCharClass(text.IndexOf("USER")));
			Assert.Equal(CharClass.Comment, doc.GetCharClass(text.IndexOf("where")));
			Assert.Equal(CharClass.Keyword, doc.GetCharClass(text.LastIndexOf("where")));
			// The offset +1 checks a character inside the quotes, not the quote itself.
			Assert.Equal(CharClass.String, doc.GetCharClass(text.IndexOf("'from'") + 1));
		}
	}
}
