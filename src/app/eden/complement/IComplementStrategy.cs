using System.Collections.Generic;
using System.Windows;

namespace jp.torlatix.app.eden.complement
{
	/// <summary>
	/// Call order from the member docs: refreshFirst just before completion starts, refresh for
	/// later updates but never straight after refreshFirst, and refreshNext after a moved
	/// selection.
	/// </summary>
	public interface IComplementStrategy
	{
		/// <summary> 補完が始まる直前に呼ばれます。</summary>
		void refreshFirst();
		/// <summary> 単語の補完リストを取得します。refreshFirstの直ぐ後は呼ばれません。</summary>
		void refresh();
		/// <summary> 補完リターン後、選択位置を移動し、refreshNextを呼ばずに補完を行おうとするとき呼ばれます。</summary>
		void refreshNext();
		/// <summary> 補完の既定の選択方法を取得します。</summary>
		/// <remarks>
		///		これを呼んで、<see cref="SelectionType.SELECT_NONE"/>を設定することで存在を消せます。
		///		(しかし、新たな文字列が入ると、補完情報が現れるので…)
		/// </remarks>
		SelectionType getComplementSetDefaultSelectionType();
		/// <summary> 登録補完表示名を取得します。</summary>
		string getComplementSetName();
		/// <summary> 補完する単語の候補リストを取得します。</summary>
		List<Candidate> listCandidate();
		/// <summary> 現在の補完対象文字列に補完する文字列を反映します。</summary>
		void reflectComplement(Candidate selected);
		/// <summary>
		///		今、補完を開始した際に、どの単語が補完に用いられるかを取得します。
		/// </summary>
		Candidate guessCandidate();
	}
}
