using System;
using Microsoft.AspNet.Identity;

namespace MediationPortal.Web.Models
{
    /// <summary>
    /// A portal user, stored in AspNetUsers; citizens are known by their EGN, which is also their
    /// user name.
    /// </summary>
    public class ApplicationUser : IUser<string>
    {
        public string Id { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        public DateTime? LockoutEndDateUtc { get; set; }
        public bool LockoutEnabled { get; set; }
        public int AccessFailedCount { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string EGN { get; set; }
        public string EIK { get; set; }
        public bool IsSignatureLogin { get; set; }
    }
}
