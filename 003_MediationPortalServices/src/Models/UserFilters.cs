/*
 * Holds name, username and role text for filtering a list of users.
 */
namespace MediationPortal.Services.Models
{
    public class UserFilters
    {
        public string Name { get; set; }
        public string Username { get; set; }
        public string Role { get; set; }
    }
}
