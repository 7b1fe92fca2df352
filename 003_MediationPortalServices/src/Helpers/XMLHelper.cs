using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace MediationPortal.Services.Helpers
{
    /// <summary>
    /// Reads and writes objects as XML with XmlSerializer. Forms are stored in this form and the
    /// payment gateway and eAuth exchange it.
    /// </summary>
    public class XMLHelper
    {
        public T DeserializeXML<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        public string SerializeToXML(object value)
        {
            // The text keeps the UTF-8 byte order mark that the encoder writes first; its callers
            // strip it (RemoveXMLProlog, REGIXService.GetElement).
            return Encoding.UTF8.GetString(Encoding.UTF8.GetPreamble()) + SerializeToXMLNamespase(value, null);
        }

        /// <summary>
        /// Without namespaces given, the serializer's default prefixes are written.
        /// </summary>
        public string SerializeToXMLNamespase(object value, XmlSerializerNamespaces namespaces = null)
        {
            var serializer = new XmlSerializer(value.GetType());
            using (var writer = new Utf8StringWriter())
            {
                if (namespaces == null)
                {
                    serializer.Serialize(writer, value);
                }
                else
                {
                    serializer.Serialize(writer, value, namespaces);
                }
                return writer.ToString();
            }
        }

        public string RemoveXMLProlog(string xml)
        {
            return xml == null ? null : Regex.Replace(xml, @"^\uFEFF?\s*<\?xml[^>]*\?>\s*", string.Empty);
        }

        /// <summary>
        /// Writes the object without the XML declaration, as one string.
        /// </summary>
        public string XmlSerializeObjectToString(object value)
        {
            var serializer = new XmlSerializer(value.GetType());
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8 };
            using (var stringWriter = new StringWriter())
            using (var writer = XmlWriter.Create(stringWriter, settings))
            {
                serializer.Serialize(writer, value);
                writer.Flush();
                return stringWriter.ToString();
            }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
