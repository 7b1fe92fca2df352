// Shared by the SOAP stand-ins (RegiX, eDelivery): reads a SOAP 1.1 request and writes the answer the
// WCF client's basicHttpBinding expects.
using System.Net;
using System.Security;
using System.Xml;

namespace StandIns
{
    public static class Soap
    {
        /// <summary>
        /// The first element of the request's Body: the operation's wrapper.
        /// </summary>
        public static XmlElement Operation(HttpListenerContext context)
        {
            var doc = new XmlDocument();
            doc.LoadXml(Program.Body(context.Request));
            var body = doc.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0];
            foreach (XmlNode node in body.ChildNodes)
            {
                if (node is XmlElement) return (XmlElement)node;
            }
            return null;
        }

        public static string Text(XmlElement element, string localName)
        {
            var found = element.GetElementsByTagName(localName);
            if (found.Count == 0)
            {
                foreach (XmlNode node in element.GetElementsByTagName("*"))
                {
                    if (node.LocalName == localName) return node.InnerText;
                }
                return null;
            }
            return found[0].InnerText;
        }

        public static void Reply(HttpListenerContext context, string bodyXml)
        {
            Program.Reply(context, 200, "text/xml", "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body>" + bodyXml + "</s:Body></s:Envelope>");
        }

        public static string Escape(string text)
        {
            return SecurityElement.Escape(text ?? "");
        }
    }
}
