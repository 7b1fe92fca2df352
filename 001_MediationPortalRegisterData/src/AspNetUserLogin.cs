/*
 * Links a user, by UserId, to an external login provider and that provider's key.
 */
namespace MediationPortal.RegisterData
{
    public partial class AspNetUserLogin
    {
        public string LoginProvider { get; set; }
        public string ProviderKey { get; set; }
        public string UserId { get; set; }
    
        public virtual AspNetUser AspNetUser { get; set; }
    }
}
