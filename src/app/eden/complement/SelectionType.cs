namespace jp.torlatix.app.eden.complement
{
	/// <summary>
	/// Declaration order fixes the values: SELECT_NONE is 0 and the default.
	/// </summary>
	public enum SelectionType
	{
		/// <summary>
		///		何も表示しません。
		/// </summary>
		SELECT_NONE,
		/// <summary>
		///		最初の選択肢を選択します。空文字は無しです。
		/// </summary>
		SELECT_FIRST,
		/// <summary>
		///		補完対象に依存した選択肢を選択します。「貼る」補完対象なら「貼」が先頭になります。
		/// </summary>
		SELECT_GUESS,
	}
}
