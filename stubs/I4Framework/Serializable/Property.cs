// Stand-in for I4Framework.Serializable.Property<K,V> (the shell library's XML-serializable map, in
// which the parts keep AppInfo.xml, SettingInfo.xml and update.xml). Layout written and read here:
// <Property><item><key>…</key><value>…</value></item>…</Property>, key and value in XmlSerializer form.
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace I4Framework.Serializable
{
    [XmlRoot("Property")]
    public partial class Property<K, V> : Dictionary<K, V>, IXmlSerializable
    {
        public XmlSchema GetSchema() => null;

        /// <summary>Adds (or replaces) every item of the element the reader is at or before.</summary>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(K));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(V));
            reader.MoveToContent();
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty)
                return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                if (reader.Name != "item")
                {
                    reader.Skip();
                    continue;
                }
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                K key = (K)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                V value = (V)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
            }
            if (reader.NodeType == XmlNodeType.EndElement)
                reader.ReadEndElement();
        }

        /// <summary>Writes the whole map as one Property element (a root element when the writer is empty).</summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(K));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(V));
            XmlSerializerNamespaces none = new XmlSerializerNamespaces();
            none.Add("", "");
            bool root = writer.WriteState == WriteState.Start;
            if (root)
                writer.WriteStartElement("Property");
            foreach (KeyValuePair<K, V> pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keySerializer.Serialize(writer, pair.Key, none);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                valueSerializer.Serialize(writer, pair.Value, none);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            if (root)
                writer.WriteEndElement();
        }
    }
}
