/*
 * Turns message objects into XML text and back with XmlSerializer: Serialize writes a string that
 * declares UTF-8 and has no namespace declarations, and Deserialize reads a T from a stream.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace IRP.Infrastructure
{
    internal class MessageSerializer<T>
    {
        public T Deserialize(Stream value)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // DTDs are refused and no resolver is set, so the reader never fetches external
            // entities.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(value, settings))
            {
                var instance = (T)serializer.Deserialize(reader);
                return instance;
            }
        }

        public string Serialize(T obj)
        {
            using (var stringWriter = new Utf8StringWriter())
            {
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the default xsi and xsd
                // declarations from appearing on the root element.
                ns.Add("", "");
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stringWriter, obj, ns);
                return stringWriter.ToString();
            }
        }
    }
}
