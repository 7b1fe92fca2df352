/*
 * Builds, signs and checks SAML 2.0 authentication messages for logging in through an external
 * authentication service. GenerateAuthenticationRequest fills an AuthnRequestType for a forced,
 * non-passive HTTP-POST login, with returnUrl as the address the response is posted to.
 * SignXmlWithCertificate adds an enveloped XML-DSig signature to an XmlDocument, using a private
 * key such as the one loaded by GetCertificate. ValidateXml checks a document's signature against
 * a certificate, such as the provider's public one from GetPublicCertificate. The Base64 helpers
 * convert between text and the Base64 of its UTF-8 bytes.
 */
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Dynamic;
using System.IO;
using System.Text;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Services.Helpers;


namespace MediationPortal.Services.Services.Implementations
{
    public class AuthenticationService : IAuthenticationService
    {
        public AuthnRequestType GenerateAuthenticationRequest(string returnUrl)
        {

            var ns = new XmlSerializerNamespaces();
            var authnRequestType = new AuthnRequestType();
            var assertion = new AssertionType();
            authnRequestType.AssertionConsumerServiceURL = returnUrl;
            authnRequestType.Destination = "https://eauthn.egov.bg:9445/eAuthenticator/eAuthenticator.seam";
            authnRequestType.ForceAuthn = "true";
            // The letter prefix matters because an XML ID must not start with a digit, which a
            // bare GUID string may do.
            authnRequestType.ID = "pfx" + Guid.NewGuid().ToString();
            authnRequestType.IsPassive = "false";
            authnRequestType.IssueInstant = System.DateTime.Now;
            authnRequestType.ProviderName = "Портал за медиация";
            authnRequestType.ProtocolBinding = "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST";
            authnRequestType.Version = "2.0";
            authnRequestType.Issuer = new NameIDType();

            authnRequestType.Issuer.SPProvidedID = "SP_PROVIDED_ID";
            // The issuer is identified by the same return URL that is set as
            // AssertionConsumerServiceURL.
            authnRequestType.Issuer.Value = returnUrl;
            var requestedService = new RequestedServiceType();

            ExtensionsType extensions = new ExtensionsType();
            // The RequestedService extension names the provider and service codes the login is
            // requested for.
            requestedService.Provider = "PROVIDER_ID";
            requestedService.Service = "SERVICE_ID";
            extensions.RequestedService = requestedService;
            authnRequestType.Extensions = extensions;

            return authnRequestType;
        }



        public XmlDocument SignXmlWithCertificate(XmlDocument Document, X509Certificate2 cert)
        {
            try
            {
                // The cast needs an RSA private key held by a CSP-based provider; any other key
                // type throws, and the catch wraps that in a BusinessException.
                RSACryptoServiceProvider Key = (RSACryptoServiceProvider)cert.PrivateKey;
                var signedXml = new System.Security.Cryptography.Xml.SignedXml(Document);
                signedXml.SigningKey = Key;


                System.Security.Cryptography.Xml.Reference reference = new System.Security.Cryptography.Xml.Reference();
                // An empty Uri references the whole document, and the enveloped transform leaves
                // the Signature element out of the digest, so inserting it afterwards does not
                // break the signature.
                reference.Uri = "";

                System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform env = new System.Security.Cryptography.Xml.XmlDsigEnvelopedSignatureTransform();

                reference.AddTransform(env);

                signedXml.AddReference(reference);

                System.Security.Cryptography.Xml.KeyInfo keyInfo = new System.Security.Cryptography.Xml.KeyInfo();

                System.Security.Cryptography.Xml.KeyInfoX509Data clause = new System.Security.Cryptography.Xml.KeyInfoX509Data(cert);

                System.Security.Cryptography.Xml.X509IssuerSerial serial = new System.Security.Cryptography.Xml.X509IssuerSerial();
                serial.IssuerName = cert.IssuerName.Name;
                serial.SerialNumber = cert.SerialNumber;
                // KeyInfo carries the certificate and its subject name so a verifier can find the
                // key without it being sent separately.
                clause.AddSubjectName(cert.SubjectName.Name);
                keyInfo.AddClause(clause);
                signedXml.KeyInfo = keyInfo;



                signedXml.ComputeSignature();

                // Append the element to the XML document.
                XmlElement xmlDigitalSignature = signedXml.GetXml();


                // The signature is placed before the root element's last child. The XML
                // declaration is not part of the signed content, so removing it afterwards keeps
                // the signature valid.
                Document.DocumentElement.InsertBefore(Document.ImportNode(xmlDigitalSignature, true), Document.DocumentElement.LastChild);

                if (Document.FirstChild is XmlDeclaration)
                {
                    Document.RemoveChild(Document.FirstChild);
                }


                return Document;
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, becomes the BusinessException
                // message.
                throw new BusinessException(ex.ToString());
            }
        }

        public X509Certificate2 GetCertificate()
        {
            try
            {
                // Loads the PFX from the application folder. MachineKeySet puts the private key in
                // the machine key store rather than a user profile, which matters when the process
                // has no loaded user profile.
                return new X509Certificate2(AppDomain.CurrentDomain.BaseDirectory + "\\Content\\cert\\eAuthentication\\eAuth.pfx", "CERTIFICATE_PASSWORD", X509KeyStorageFlags.MachineKeySet);
            }
            catch (Exception ex)
            {
                throw new BusinessException(ex.ToString());
            }
        }

        public X509Certificate2 GetPublicCertificate()
        {
            try
            {
                // Mono's X509Certificate2 is immutable (Import throws), so the bytes go to the constructor.
                var certificate = new X509Certificate2(File.ReadAllBytes(AppDomain.CurrentDomain.BaseDirectory + "\\Content\\cert\\eAuthentication\\\\bgEgovEAuthenticatorSigning.cer"));
                return certificate;
            }
            catch (Exception ex)
            {
                throw new BusinessException(ex.ToString());
            }
        }

        /// <summary>
        /// Loads only the first element named SigTagName; if there is none, LoadXml gets null and
        /// throws. CheckSignature with true verifies the signature alone, not the certificate's
        /// chain or expiry.
        /// </summary>
        public bool ValidateXml(System.Xml.XmlDocument Document, System.Security.Cryptography.X509Certificates.X509Certificate2 cert, string SigTagName)
        {
            try
            {

                string PubKey = cert.GetPublicKeyString();

                // Create a new SignedXml object and pass it
                // the XML document class.
                System.Security.Cryptography.Xml.SignedXml signedXml = new System.Security.Cryptography.Xml.SignedXml(Document);

                // Retrieve the value of the "Signature" element in the XML document.
                System.Xml.XmlNodeList nodeList = Document.GetElementsByTagName(SigTagName);

                // Load the signature node.
                signedXml.LoadXml((XmlElement)nodeList[0]);

                // Check the signature and return the result.
                return signedXml.CheckSignature(cert, true);
            }
            catch (Exception ex)
            {
                // Rethrows the caught exception itself instead of wrapping it in a
                // BusinessException as the other methods do.
                throw ex;
            }
        }

        public string Base64Encode(string plainText)
        {
            // Example: "abc" becomes the bytes 61 62 63 and encodes to "YWJj"; null input throws.
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }

        public string Base64Decode(string base64String)
        {
            // Input that is not valid Base64 throws FormatException; byte sequences that are not
            // valid UTF-8 decode to replacement characters instead of failing.
            var data = System.Convert.FromBase64String(base64String);
            return System.Text.Encoding.UTF8.GetString(data);
        }
    }
}
