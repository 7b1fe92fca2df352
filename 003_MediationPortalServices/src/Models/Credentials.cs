/*
 * Holds a username, password and grant type as plain strings.
 */
namespace MediationPortal.Services.Models
{
    public class Credentials
    {
        public string username { get; set; }

        public string password { get; set; }

        public string grant_type { get; set; }
    }
}
