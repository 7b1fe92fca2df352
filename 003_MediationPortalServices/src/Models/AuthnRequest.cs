/*
 * Holds a SAML authentication request and its relay state as strings.
 */
namespace MediationPortal.Services.Models
{
    public class AuthnRequest
    {

        public string SAMLRequest { get; set; }

        public string RelayState { get; set; }
    }
}
