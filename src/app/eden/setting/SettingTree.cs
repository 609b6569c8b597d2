/*
 * Reads a settings document into an object tree with XmlSerializer: the SettingTree root's
 * repeated Setting elements become the entries of SettingNodeList.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace jp.torlatix.app.eden.setting
{
  [XmlRoot("SettingTree")]
  public class SettingTree
  {
    [XmlElement("Setting")]
    public List<SettingNode> SettingNodeList { get; set; }

    public static SettingTree load(TextReader reader)
    {
      XmlSerializer serializer = new XmlSerializer(typeof(SettingTree));
      SettingTree ret = (SettingTree)serializer.Deserialize(reader);
      return ret;
    }
  }
}
