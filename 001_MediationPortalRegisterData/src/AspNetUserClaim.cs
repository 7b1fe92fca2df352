/*
 * One claim type and value attached to a user through UserId, with a navigation back to that user.
 */
namespace MediationPortal.RegisterData
{
    public partial class AspNetUserClaim
    {
        public int Id { get; set; }
        public string UserId { get; set; }
        public string ClaimType { get; set; }
        public string ClaimValue { get; set; }
    
        public virtual AspNetUser AspNetUser { get; set; }
    }
}
