/*
 * An XML-serializable tree of settings, with attributes per node and nested Setting elements as
 * children; equality uses ID only.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace jp.torlatix.app.eden.setting
{
	[XmlRoot(@"Setting")]
	public class SettingNode
	{
		[XmlAttribute]
		public string ID { get; set; }

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Title { get; set; }
	
		[XmlAttribute]
		public string View { get; set; }

		[XmlElement("Setting")]
		public List<SettingNode> SettingNodeList { get; set; }

		/// <summary>
		/// Two nodes are equal when their IDs match, whatever their names, titles or children;
		/// GetHashCode uses that same ID.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (this == obj)
			{
				return true;
			}
			var castObject = obj as SettingNode;
			if (castObject != null && this.ID == castObject.ID)
			{
				return true;
			}
			return false;
		}
		public override int GetHashCode()
		{
			return this.ID.GetHashCode();
		}
	}
}
