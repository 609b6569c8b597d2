/*
 * Carries one SQL execution result: a DataTable created in the constructor, with Fields and Rows
 * exposing its columns and rows, plus counts, an error flag and a message that are set separately
 * and not derived from the table.
 */
using System.Data;

namespace jp.torlatix.sql
{
    /// <summary>
    /// SQLの実行結果です。
    /// </summary>
    public class ResultDataSet
    {
        /// <summary>結果の表（結果欄のグリッドが表示します）</summary>
        public DataTable Table { get; private set; }
        public DataColumnCollection Fields { get { return Table.Columns; } }
        public DataRowCollection Rows { get { return Table.Rows; } }
        /// <summary>検索結果の件数、又は更新件数</summary>
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public bool isError { get; set; }
        public string Message { get; set; }

        public ResultDataSet()
        {
            Table = new DataTable();
        }
    }
}
