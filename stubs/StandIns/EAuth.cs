// Stand-in for eAuth, the state's sign-in service (SAML 2.0, HTTP-POST binding): it takes the portal's signed
// AuthnRequest, a page takes a full name, an e-mail and an EGN, and it posts a signed Response to the request's
// AssertionConsumerServiceURL. The Response's signature is enveloped, written with the ds prefix, and made with
// the key generated at setup, whose certificate the portal checks it against.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Web;
using System.Xml;

namespace StandIns
{
    public class EAuth
    {
        private const string Protocol = "urn:oasis:names:tc:SAML:2.0:protocol";
        private const string Assertion = "urn:oasis:names:tc:SAML:2.0:assertion";

        private readonly X509Certificate2 certificate = new X509Certificate2(
            Path.Combine(Program.DataDirectory, "eauth.pfx"), "eauth", X509KeyStorageFlags.Exportable);

        private readonly X509Certificate2 portal = new X509Certificate2(Path.Combine(Program.DataDirectory, "portal.crt"));

        /// <summary>
        /// Takes the portal's signed AuthnRequest, shows the page that asks who signs in (carrying the request),
        /// and, once that is posted, posts the signed Response to the request's AssertionConsumerServiceURL.
        /// A missing request, or one whose signature the portal's certificate does not verify, is refused.
        /// </summary>
        public void Handle(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(context.Request.HttpMethod == "POST" ? Program.Body(context.Request) : "");
            var assertionConsumer = AssertionConsumer(form["SAMLRequest"]);
            if (assertionConsumer == null)
            {
                Program.Reply(context, 400, "text/plain", "Невалидна заявка за вход: липсва или подписът ѝ не е на портала.");
                return;
            }
            var samlRequest = HttpUtility.HtmlAttributeEncode(form["SAMLRequest"]);
            if (form["egn"] != null)
            {
                var response = Convert.ToBase64String(Encoding.UTF8.GetBytes(SignedResponse(form["fullName"], form["email"], form["egn"])));
                Program.Reply(context, 200, "text/html",
                    "<!DOCTYPE html><html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"" + HttpUtility.HtmlAttributeEncode(assertionConsumer) + "\">"
                    + "<input type=\"hidden\" name=\"SAMLResponse\" value=\"" + response + "\" />"
                    + "<input type=\"hidden\" name=\"RelayState\" value=\"" + HttpUtility.HtmlAttributeEncode(form["RelayState"]) + "\" />"
                    + "<noscript><button type=\"submit\">Продължи</button></noscript></form></body></html>");
                return;
            }
            Program.Reply(context, 200, "text/html",
                "<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>Вход с електронна идентификация</title></head><body>"
                + "<h1>Вход с електронна идентификация</h1><form method=\"post\">"
                + "<input type=\"hidden\" name=\"SAMLRequest\" value=\"" + samlRequest + "\" />"
                + "<input type=\"hidden\" name=\"RelayState\" value=\"" + HttpUtility.HtmlAttributeEncode(form["RelayState"]) + "\" />"
                + "<label>Име, презиме и фамилия <input name=\"fullName\" /></label> <label>Електронна поща <input name=\"email\" /></label>"
                + " <label>ЕГН <input name=\"egn\" /></label> <button type=\"submit\">Вход</button></form></body></html>");
        }

        /// <summary>
        /// The request's AssertionConsumerServiceURL, or null where there is no request or its enveloped
        /// signature does not verify with the portal's certificate.
        /// </summary>
        private string AssertionConsumer(string samlRequest)
        {
            if (string.IsNullOrEmpty(samlRequest)) return null;
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(samlRequest)));
            var signature = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signature.Count != 1) return null;
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)signature[0]);
            return signedXml.CheckSignature(portal, true) ? doc.DocumentElement.GetAttribute("AssertionConsumerServiceURL") : null;
        }

        /// <summary>
        /// A Response with one Assertion: the EGN as the subject's NameID, then the full name and the e-mail
        /// as the first and second attribute statements.
        /// </summary>
        public string SignedResponse(string fullName, string email, string egn)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            var response = (XmlElement)doc.AppendChild(doc.CreateElement("saml2p", "Response", Protocol));
            response.SetAttribute("ID", "_" + Guid.NewGuid().ToString("N"));
            response.SetAttribute("Version", "2.0");
            response.SetAttribute("IssueInstant", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
            var status = response.AppendChild(doc.CreateElement("saml2p", "Status", Protocol));
            status.AppendChild(doc.CreateElement("saml2p", "StatusMessage", Protocol)).InnerText = "Успешна идентификация";
            var assertion = response.AppendChild(doc.CreateElement("saml2", "Assertion", Assertion));
            var subject = assertion.AppendChild(doc.CreateElement("saml2", "Subject", Assertion));
            subject.AppendChild(doc.CreateElement("saml2", "NameID", Assertion)).InnerText = egn;
            foreach (var text in new[] { fullName, email })
            {
                var statement = assertion.AppendChild(doc.CreateElement("saml2", "AttributeStatement", Assertion));
                statement.AppendChild(doc.CreateElement("saml2", "AttributeValue", Assertion)).InnerText = text;
            }

            var signedXml = new SignedXml(doc) { SigningKey = certificate.PrivateKey };
            signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigExcC14NTransformUrl;
            signedXml.SignedInfo.SignatureMethod = SignedXml.XmlDsigRSASHA1Url;
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            reference.AddTransform(new XmlDsigExcC14NTransform());
            signedXml.AddReference(reference);
            signedXml.KeyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.ComputeSignature();

            // The portal looks the signature up by the name ds:Signature, so it is written with that prefix
            // and its SignedInfo signed again as written.
            var signature = (XmlElement)response.AppendChild(Prefixed(doc, signedXml.GetXml()));
            var signedInfo = new XmlDocument { PreserveWhitespace = true };
            signedInfo.LoadXml(signature.FirstChild.OuterXml);
            var canonical = new XmlDsigExcC14NTransform();
            canonical.LoadInput(signedInfo);
            var bytes = ((MemoryStream)canonical.GetOutput(typeof(Stream))).ToArray();
            var value = ((RSA)certificate.PrivateKey).SignData(bytes, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            signature.GetElementsByTagName("ds:SignatureValue")[0].InnerText = Convert.ToBase64String(value);
            return doc.OuterXml;
        }

        private static XmlNode Prefixed(XmlDocument doc, XmlNode node)
        {
            if (!(node is XmlElement)) return doc.ImportNode(node, true);
            var copy = doc.CreateElement("ds", node.LocalName, node.NamespaceURI);
            foreach (XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name != "xmlns") copy.SetAttribute(attribute.Name, attribute.Value);
            }
            foreach (XmlNode child in node.ChildNodes)
            {
                copy.AppendChild(Prefixed(doc, child));
            }
            return copy;
        }
    }
}
