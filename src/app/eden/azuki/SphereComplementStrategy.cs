/*
 * Offers completion in an Azuki Document. Candidates are stored per type, and each refresh reads
 * the word before the caret, takes the current complement set from the settings' rotate list, and
 * keeps the candidates whose type is in that set and whose word starts with the typed prefix.
 * refreshFirst selects the first set and refreshNext moves to the next one cyclically.
 * ComplementSetIndex starts at -1, so with sets configured one of those two must run before
 * refresh. TargetDoc must be set first, and reflectComplement uses the indexes saved by the last
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;



using Sgry.Azuki;


using jp.torlatix.sql;

using jp.torlatix.app.eden.complement;
using jp.torlatix.app.eden.setting;


namespace jp.torlatix.app.eden.azuki
{
	/// <summary>
	/// azuki対応補完機能。内側にいくつかの処理を持っています。
	/// </summary>
	public class SphereComplementStrategy : IComplementStrategy
	{

		/// <summary>
		/// 補完対象のテキスト格納領域。
		/// </summary>
		public Document TargetDoc { private get; set; }
		/// <summary>
		/// 選択履歴として使用するリストを取得、又は設定します。
		/// </summary>
		public LinkedList<Candidate> SelectHistoryList { get; set; }

		/// <summary>
		/// 補完リストの名称リスト。プロパティ経由で動的に変化します。
		/// </summary>
		BindingList<ComplementSet> ComplementSetList;

		/// <summary>
		/// 型ごとの単語リスト。
		/// </summary>
		Dictionary<String, List<Candidate>> CandidateListMap = new Dictionary<String, List<Candidate>>();



		/// <summary>
		/// 仮想的なキャレット位置。
		/// </summary>
		int VirtualCaretIndex;
		/// <summary>
		/// 単語の始まりの位置。
		/// </summary>
		int SearchStartIndex;
		/// <summary>
		/// 単語の始まり。
		/// </summary>
		protected string SearchStart { get; private set; }

		/// <summary>
		/// 現在の補完リストのインデックス。
		/// </summary>
		int ComplementSetIndex = -1;


		/// <summary>
		/// 現在の補完リスト。
		/// </summary>
		ComplementSet ComplementSet;
		/// <summary>
		/// 現在の単語リスト。
		/// </summary>
		List<Candidate> CandidateList = new List<Candidate>();




		/// <summary>
		/// 単語のセパレータ。
		/// </summary>
		static char[] SQLWordSeparator = { ' ', '\t', '.', ',', '(', ')', '{', '}' };






		/// <summary>
		/// 補完リスト名称、補完リストを取得、又は設定します。
		/// </summary>
		public SphereComplementStrategy()
		{
			TorlatixDBSetting setting = TorlatixDBSetting.getInstance();
			// When the settings replace RotateSetList, this instance switches to the new list;
			// ComplementSetIndex keeps its value.
			setting.ComplementSetting.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == "RotateSetList")
				{
					this.ComplementSetList = TorlatixDBSetting.getInstance().ComplementSetting.RotateSetList;
				}
			};
			this.ComplementSetList = TorlatixDBSetting.getInstance().ComplementSetting.RotateSetList;
			// The history list is the one held by the settings, so selections recorded here are
			// seen by anything else that reads it.
			this.SelectHistoryList = TorlatixDBSetting.getInstance().ComplementHistoryCandidateList;
		}


		#region IComplementSourceStrategy メンバ

		/// <summary>
		/// 候補リストをセットします。
		/// </summary>
		public void setCandidateList(IEnumerable<Candidate> candidateList)
		{
			// Candidates are grouped by Type first. Only types present in the input replace
			// entries: if the map holds SQL and Table and the input has only Column, SQL and Table
			// keep their lists.
			Dictionary<string, List<Candidate>> map = new Dictionary<string, List<Candidate>>();
			foreach (Candidate candidate in candidateList)
			{
				if (!map.ContainsKey(candidate.Type))
				{
					map[candidate.Type] = new List<Candidate>();
				}
				map[candidate.Type].Add(candidate);
			}
			foreach (string type in map.Keys)
			{
				CandidateListMap[type] = map[type];
			}
		}
		/// <summary>
		/// 候補リストをセットします。
		/// </summary>
		public void setCandidateList(string candidateType, IEnumerable<string> wordList)
		{
			List<Candidate> newList = new List<Candidate>();
			foreach (string word in wordList)
			{
				Candidate candidate = new Candidate() { Word = word, Type = candidateType};
				newList.Add(candidate);
			}
			// The whole list for this type is replaced; an empty wordList leaves an empty list for
			// it.
			CandidateListMap[candidateType] = newList;
		}








		/// <summary>
		/// キャレットの直前の単語を保存し、補完セットのローテーションを行います。
		/// </summary>
		public void refreshFirst()
		{
			this.ComplementSetIndex = 0;
			refreshComplementSet();
		}

		/// <summary>
		/// 指定の文書の単語および補完セットを更新します。
		/// </summary>
		public void refresh()
		{
			refreshComplementSet();
		}

		/// <summary>
		/// 指定の文書の単語および補完セットを更新します。
		/// </summary>
		public void refreshNext()
		{
			this.ComplementSetIndex++;
			// Wraps around: with three sets, index 2 moves to 0. With no sets the index becomes 0
			// and extractComplementSet falls back to the default types.
			if (this.ComplementSetIndex >= this.ComplementSetList.Count)
			{
				this.ComplementSetIndex = 0;
			}
			refreshComplementSet();
		}



		/// <summary>
		/// 内部処理、単語取得、補完リスト取得、そのリストのうち現在の単語で始まるやつだけリスト。
		/// </summary>
		private void refreshComplementSet()
		{

			#region 単語の先頭位置を調べます。


			int caretIndex = TargetDoc.CaretIndex;
			int selectionBegin;
			int selectionEnd;
			TargetDoc.GetSelection(out selectionBegin, out selectionEnd);

			int complementStart;
			// The smaller of the caret and the selection start is used, so the word is read from
			// before any selected text.
			if (caretIndex <= selectionBegin)
			{
				complementStart = caretIndex;
			}
			else
			{
				complementStart = selectionBegin;
			}


			// 行
			int lineIndex = TargetDoc.GetLineIndexFromCharIndex(complementStart);
			// 行の先頭インデックス
			int lineHeadIndex = TargetDoc.GetLineHeadIndexFromCharIndex(complementStart);

			// そのなかの文字
			string lineText = TargetDoc.GetTextInRange(lineHeadIndex, complementStart);

			// 最後の空白が出現するインデックス
			int lastSeparatorIndex = lineText.LastIndexOfAny(SQLWordSeparator);

			// カレント位置前の現在入力中のインデックス
			string word = lineText.Substring(lastSeparatorIndex + 1, complementStart - lineHeadIndex - lastSeparatorIndex - 1);

			// The line text ends at complementStart, so the word is what follows the last
			// separator. For "SELECT t.na" at line head 0, '.' is at 8, the word is "na", and
			// SearchStartIndex is 11 - 2 = 9. With no separator, LastIndexOfAny gives -1 and the
			// whole line prefix is the word.
			this.VirtualCaretIndex = complementStart;
			this.SearchStartIndex = complementStart - word.Length;
			this.SearchStart = word;
			#endregion


			extractComplementSet();
		}





		/// <summary>
		/// 現在の補完セットの既定の単語選択タイプを取得します。
		/// </summary>
		public SelectionType getComplementSetDefaultSelectionType()
		{
			if (this.ComplementSet == null)
			{
				// SELECT_GUESS is the choice when no complement set is configured.
				return SelectionType.SELECT_GUESS;
			}
			return this.ComplementSet.DefaultSelectionType;
		}


		/// <summary>
		/// 補完に使用するセットの名称を取得します。
		/// </summary>
		public string getComplementSetName()
		{
			if (this.ComplementSet == null)
			{
				return "標準補完セット";
			}
			return this.ComplementSet.Name;
		}


		/// <summary>
		/// 補完候補単語リストを列挙します。
		/// </summary>
		/// <returns></returns>
		public List<Candidate> listCandidate()
		{
			// Returns the stored list itself; each refresh assigns a new list, so a list returned
			// earlier keeps its old contents.
			return this.CandidateList;
		}










		/// <summary>
		/// 現在の単語を消して、引数の単語を挿入します。
		/// </summary>
		public void reflectComplement(Candidate selected)
		{
			int caretIndex, anchorIndex;
			TargetDoc.GetSelection(out caretIndex, out anchorIndex);
			// The selected text is deleted first. It lies at or after VirtualCaretIndex, so the
			// prefix range saved at refresh still points at the typed word when it is replaced
			// next.
			TargetDoc.Replace("", caretIndex, anchorIndex);
			TargetDoc.Replace(selected.Word, SearchStartIndex, VirtualCaretIndex);

			int line;
			int column;
			// The caret goes right after the inserted word: SearchStartIndex 9 with "name" gives
			// index 13.
			TargetDoc.GetLineColumnIndexFromCharIndex(SearchStartIndex + selected.Word.Length, out line, out column);
			TargetDoc.SetCaretIndex(line, column);

			// The chosen candidate moves to the front, matched by Candidate equality, so it is
			// never listed twice.
			if (SelectHistoryList.Contains(selected))
			{
				SelectHistoryList.Remove(selected);
			}
			// Trimming to 499 before AddFirst keeps the history at 500 entries or fewer, dropping
			// the oldest first.
			while(SelectHistoryList.Count >= 500)
			{
				SelectHistoryList.RemoveLast();
			}

			SelectHistoryList.AddFirst(selected);
		}








		/// <summary>
		/// 現在入力している内容から推測して、最も適当な単語を取得。推測できない場合はnull
		/// </summary>
		/// <returns></returns>
		public Candidate guessCandidate()
		{
			// A probe with only Word set looks for an exact match in the filtered list by
			// Candidate equality. Failing that, the newest history entry that starts with the
			// prefix, ignoring case, is returned.
			Candidate complement = new Candidate()
			{
				Word = this.SearchStart
			};

			if (this.CandidateList.Contains(complement))
			{
				return this.CandidateList[this.CandidateList.IndexOf(complement)];
			}

			foreach (Candidate candidate in SelectHistoryList)
			{
				if (candidate.Word.StartsWith(this.SearchStart, StringComparison.CurrentCultureIgnoreCase))
				{
					return candidate;
				}
			}

			return null;
		}



		#endregion














		/// <summary>
		/// 内部処理、補完リストを取得します。（既定を使用するような場合もあります）
		/// </summary>
		protected void extractComplementSet()
		{
			// 補完セットを取得します。
			BindingList<string> typeList;
			// With no sets configured, ComplementSet is null, so the name and selection-type
			// getters return their fallbacks.
			if (this.ComplementSetList.Count == 0)
			{
				this.ComplementSet = null;
				typeList = this.DefaultTypeList;	// デフォルトリストの広いリストを使用
			}
			else
			{
				this.ComplementSet = this.ComplementSetList[this.ComplementSetIndex];
				typeList = this.ComplementSetList[this.ComplementSetIndex].TypeList;
			}

			List<Candidate> newCandidateList = new List<Candidate>();
			foreach (string type in CandidateListMap.Keys)
			{
				if (typeList.Contains(type))
				{
					foreach (Candidate candidate in CandidateListMap[type])
					{
						// An empty SearchStart matches every word, so all candidates of the
						// allowed types are kept.
						if (candidate.Word.StartsWith(this.SearchStart, StringComparison.CurrentCultureIgnoreCase))
						{
							newCandidateList.Add(candidate);
						}
					}
				}
			}


			// The order comes from Candidate's comparison, not from the order of types or
			// insertion.
			newCandidateList.Sort();
			this.CandidateList = newCandidateList;

		}

		/// <summary>
		/// 指定の辞書が存在しない場合に使用を試みるリスト。
		/// </summary>
		BindingList<String> DefaultTypeList = new BindingList<String>(new List<String>()
		{
			"SQL",
			"Schema",
			"Table",
			"Column"
		});




	}

}
