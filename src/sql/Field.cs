/*
 * Holds a single column name and nothing else.
 */
using jp.torlatix.util;



namespace jp.torlatix.sql
{
	public class Field
	{

		/// <summary>列名</summary>
		public string ColumnName { get; set; }


		public Field()
		{
		}





	}


}
