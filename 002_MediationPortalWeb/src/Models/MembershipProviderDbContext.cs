using Microsoft.AspNet.Identity.EntityFramework;

namespace MediationPortal.Web.Models
{
    /// <summary>
    /// The users and roles of the portal, in the register's database.
    /// </summary>
    public class MembershipProviderDbContext : IdentityDbContext<ApplicationUser>
    {
        public MembershipProviderDbContext() : base("MediationPortalEntities")
        {
        }

        public static MembershipProviderDbContext Create()
        {
            return new MembershipProviderDbContext();
        }
    }
}
