/*
 * Stores one connection entry for XML serialization and raises PropertyChanged from every setter.
 * ConnectFor is written as an attribute, Driver and ParameterMap as elements. Equals and
 * GetHashCode use ConnectFor alone, so two settings with the same ConnectFor and different drivers
 * count as equal. Clone builds a new EDictionary from this map and shares the Driver reference.
 */
using System.ComponentModel;

using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel.Design.Serialization;

using jp.torlatix.util;


using jp.torlatix.sql;
using jp.torlatix.ex;


namespace jp.torlatix.app.eden.setting
{
	[XmlRoot("ConnectionSetting")]
	public class ConnectionSetting : INotifyPropertyChanged
	{

		private string _ConnectFor;
		[XmlAttribute]
		public string ConnectFor
		{
			get
			{
				return this._ConnectFor;
			}
			set
			{
				this._ConnectFor = value;
				this.OnPropertyChanged("ConnectFor");
			}
		}



		private Driver _Driver;
		[XmlElement]
		public Driver Driver
		{
			get
			{
				return this._Driver;
			}
			set
			{
				this._Driver = value;
				this.OnPropertyChanged("Driver");
			}
		}

		private EDictionary<String, String> _ParameterMap;
		/// <summary>
		/// ドライバに対応して設定するパラメータ群です。
		/// </summary>
		[XmlElement]
		public EDictionary<String, String> ParameterMap
		{
			get
			{
				return this._ParameterMap;
			}
			set
			{
				this._ParameterMap = value;
				this.OnPropertyChanged("ParameterMap");
			}
		}



		



		public ConnectionSetting()
		{
			// A new setting starts with an empty parameter map rather than null.
			this.ParameterMap = new EDictionary<string, string>();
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
			ConnectionSetting other = obj as ConnectionSetting;
			// Equality rests on ConnectFor alone, and two settings with null ConnectFor also count
			// as equal.
			if (other != null && this.ConnectFor == other.ConnectFor)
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
			// Null maps to "", which keeps hashing from throwing and still gives equal settings
			// equal hashes.
			return ((this.ConnectFor ?? "").GetHashCode());
		}




		public ConnectionSetting Clone()
		{
			ConnectionSetting setting = new ConnectionSetting();
			setting.ConnectFor = this.ConnectFor;
			setting.Driver = this.Driver;
			// The clone gets its own map object instead of this one's reference, while Driver is
			// assigned as the same reference.
			setting.ParameterMap = new EDictionary<String, String>(this.ParameterMap);
			return setting;
		}


		#region INotifyPropertyChanged メンバ

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void OnPropertyChanged(string propertyName)
		{
			// The check is needed because the event is null while nobody is subscribed.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}







	}

}
