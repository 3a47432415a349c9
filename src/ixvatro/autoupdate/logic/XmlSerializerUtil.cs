/*
 * Converts objects to and from XML strings with XmlSerializer. Serialization writes into a
 * StringBuilder through a StringWriter, and deserialization reads from a StringReader, so no files
 * or streams are involved.
 */
namespace ixvatro.autoupdate.logic
{
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    public class XmlSerializerUtil
    {
        public static string XmlSerialize<T>(T item)
        {
            // The serializer is built for the compile-time type T, not the object's runtime type;
            // the object overload below differs on this.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, item);
            }
            // StringWriter reports UTF-16 as its encoding, so the XML declaration written here
            // names utf-16.
            return sb.ToString();
        }

        public static string XmlSerialize(object item)
        {
            // Builds the serializer from the runtime type, so a null item fails at GetType with a
            // NullReferenceException.
            XmlSerializer serializer = new XmlSerializer(item.GetType());
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                serializer.Serialize(writer, item);
            }
            return sb.ToString();
        }

        public static T XmlDeserialize<T>(string xmlData)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (TextReader reader = new StringReader(xmlData))
            {
                // Malformed XML, or a root element other than T's, makes Deserialize throw
                // InvalidOperationException before the cast runs.
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
