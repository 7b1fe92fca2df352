/*
 * Declares building an authentication request that carries a return URL, signing and checking XML
 * with X509 certificates, and Base64 string conversion. ValidateXml also takes a signature tag
 * name.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IAuthenticationService
    {
        AuthnRequestType GenerateAuthenticationRequest(string returnUrl);
        X509Certificate2 GetCertificate();
        XmlDocument SignXmlWithCertificate(XmlDocument Document, X509Certificate2 cert);
        bool ValidateXml(XmlDocument Document, X509Certificate2 cert, string SigTagName);
        X509Certificate2 GetPublicCertificate();
        string Base64Encode(string plainText);
        string Base64Decode(string base64String);
    }
}
