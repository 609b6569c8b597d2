/*
 * Describes a table by schema, name and column list, with change notification for bindings.
 * Setting Schema or Name raises a change for DisplayName, and ColumnList raises its own. Equality
 * and hashing use Schema and Name only, so the columns play no part.
 */
using System.ComponentModel;

using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;

using jp.torlatix.util;

using jp.torlatix.sql;


namespace jp.torlatix.sql
{
	// キーはつかわないことにする。
	// テーブルのヒント程度のものと考える。



	public class Table : INotifyPropertyChanged
	{

		
		private string schema;
		private string name;

		public string DisplayName {
			get {
				// Schema "dbo" and Name "users" give "dbo.users"; an empty schema gives ".users".
				return this.Schema + "." + this.Name;
			}
		}



		public string Schema
		{
			get
			{
				return this.schema;
			}
			set
			{
				this.schema = value;
				// Only DisplayName is reported, not Schema itself.
				this.OnPropertyChanged("DisplayName");
			}
		}
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
				this.OnPropertyChanged("DisplayName");
			}
		}


		private BindingList<Column> _ColumnList;
		public BindingList<Column> ColumnList
		{
			get
			{
				return this._ColumnList;
			}
			set
			{
				this._ColumnList = value;
				this.OnPropertyChanged("ColumnList");
			}
		}



		public Table()
		{
			// Empty strings let DisplayName, Equals and GetHashCode run without null checks until
			// a null is assigned.
			this.Schema = "";
			this.Name = "";
			this.ColumnList = new BindingList<Column>();
		}




		/// <summary>
		/// 同値判定を行います。
		/// </summary>
		/// <param name="obj">同値かどうかを調査したい対象。</param>
		/// <returns>同値だったらtrue, そうでなければfalse。</returns>
		public override bool Equals(object obj)
		{
			// そもそも同じオブジェクト参照をしているか
			if (object.ReferenceEquals(this, obj))
			{
				return true;
			}

			// 型が違う
			if (!(obj is Table))
			{
				return false;
			}


			Table table = (Table)obj;

			// string.Equals is ordinal and case-sensitive, so "Users" and "users" are different
			// tables.
			if (this.Schema.Equals(table.Schema) && this.Name.Equals(table.Name))
			{
				return true;
			}
			
			return false;
		}



		/// <summary>
		/// ハッシュ値を返却します。
		/// </summary>
		/// <returns>ハッシュ値を返却します。</returns>
		public override int GetHashCode()
		{
			// The hash is the sum of the two hashes: swapping schema and name gives the same hash,
			// and Equals still tells them apart.
			return (this.Schema.GetHashCode() + this.Name.GetHashCode());
		}


		#region INotifyPropertyChanged メンバ

		/// <summary>
		/// The empty delegate keeps the event non-null, so OnPropertyChanged can call it without a
		/// check.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate {};

		#endregion

		private void OnPropertyChanged(string propertyName)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}



}
