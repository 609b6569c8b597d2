using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace jp.torlatix.ex
{

	/// <summary>
	/// Same Entry layout as EDictionary, so either type reads what the other writes; WriteXml emits
	/// entries in key order.
	/// </summary>
	[XmlRoot()]
	public class ESortedDictionary<TKey, TValue>
		: SortedDictionary<TKey, TValue>,
			IXmlSerializable
	{
		public ESortedDictionary() : base() { }
		public ESortedDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }

		#region IXmlSerializable メンバ

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			// An empty element is consumed whole and leaves existing entries as they are.
			if (reader.IsEmptyElement)
			{
				reader.ReadStartElement();
				return;
			}

			reader.ReadStartElement();
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
			while (reader.IsStartElement("Entry"))
			{
				if (reader.IsEmptyElement)
				{
					reader.ReadStartElement("Entry");
				}
				else
				{
					reader.ReadStartElement("Entry");
					TKey key = (TKey)keySerializer.Deserialize(reader);
					TValue value = (TValue)valueSerializer.Deserialize(reader);
					// A repeated key overwrites; the last Entry wins.
					this[key] = value;
					reader.ReadEndElement();
				}
			}
			reader.ReadEndElement();
		}


		public void WriteXml(XmlWriter writer)
		{
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
			foreach (TKey key in this.Keys)
			{
				writer.WriteStartElement("Entry");
				keySerializer.Serialize(writer, key);
				valueSerializer.Serialize(writer, this[key]);
				writer.WriteEndElement();
			}
		}

		#endregion
	}




	/// <summary>
	/// Two pairs are equal when their keys are equal; Value takes no part in Equals or GetHashCode.
	/// </summary>
	[XmlRoot]
	public class EKeyValuePair<TKey, TValue> : INotifyPropertyChanged
	{
		#region Key

		private TKey _Key;

		/// <summary>キーです。</summary>
		[XmlElement]
		public TKey Key
		{
			get
			{
				return this._Key;
			}
			// PropertyChanged is raised on every set, even when the value is unchanged.
			set
			{
				this._Key = value;
				this.OnPropertyChanged("Key");
			}
		}
		#endregion



		#region Value

		private TValue _Value;

		/// <summary>値です。</summary>
		[XmlElement]
		public TValue Value
		{
			get
			{
				return this._Value;
			}
			set
			{
				this._Value = value;
				this.OnPropertyChanged("Value");
			}
		}
		#endregion





		public EKeyValuePair() { }
		public EKeyValuePair(TKey key, TValue value)
		{
			this.Key = key;
			this.Value = value;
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
			EKeyValuePair<TKey, TValue> other = obj as EKeyValuePair<TKey, TValue>;
			if (other != null && this.Key.Equals(other.Key))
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
			// Changing Key while the pair sits in a hashed collection makes it unfindable there.
			return (this.Key.GetHashCode());
		}




		#region INotifyPropertyChanged メンバ

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

	}

}
