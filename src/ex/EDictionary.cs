/*
 * Dictionary that XmlSerializer can read and write through IXmlSerializable. Each pair is an Entry
 * element containing the key and then the value, each handled by an XmlSerializer for its own
 * type. WriteXml writes only the entries, since the caller writes the wrapper element. ReadXml
 * must consume the wrapper's start and end tags itself.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace jp.torlatix.ex
{
    [XmlRoot]
    public class EDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public EDictionary() { }
        public EDictionary(IDictionary<TKey, TValue> dictionary) : base(dictionary) { }

        public System.Xml.Schema.XmlSchema GetSchema() { return null; }
        public void ReadXml(System.Xml.XmlReader reader)
        {
            // An empty wrapper element is consumed and the dictionary stays unchanged.
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                return;
            }

            // これないと次の要素を読み込んだときに、最後のEndElementを読んでしまう。
            reader.ReadStartElement();

            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // Reading stops at the first element that is not an Entry.
            while (reader.IsStartElement("Entry"))
            {
                // Empty Entry elements carry no pair and are skipped.
                if (reader.IsEmptyElement)
                {
                    reader.ReadStartElement("Entry");
                }
                else
                {
                    reader.ReadStartElement("Entry");
                    var key = (TKey)keySerializer.Deserialize(reader);
                    var value = (TValue)valueSerializer.Deserialize(reader);
                    // Assigning through the indexer means a repeated key keeps its last value
                    // instead of throwing.
                    base[key] = value;

                    reader.ReadEndElement();
                }
            }

            // これないとだめ。
            // (reader.read~を実行しない場合、XmlReader.Readが自動的に呼ばれる。こうなると現在位置がEndElementのときは、次の要素の読み込みが行われず、XmlSerializerが誤動作する。)
            reader.ReadEndElement();
        }
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            foreach (var key in this.Keys)
            {
                writer.WriteStartElement("Entry");

                keySerializer.Serialize(writer, key);
                valueSerializer.Serialize(writer, this[key]);

                writer.WriteEndElement();
            }

        }
    }
}
