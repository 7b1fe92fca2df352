/*
 * User account row holding identity, contact, lockout and sign-in fields, plus collections of the
 * records that point at a user: claims, logins, roles, logs, cases, forms, documents, and menu and
 * report grants. The class is partial and the navigation collections are virtual, so Entity
 * Framework proxies can load them on first access when lazy loading is on.
 */
namespace MediationPortal.RegisterData
{
    using System;
    using System.Collections.Generic;
    
    public partial class AspNetUser
    {
        /// <summary>
        /// Starts all fifteen navigation collections empty, so code can add related rows to a new
        /// user without null checks; a collection later set to null makes such adds throw.
        /// </summary>
        public AspNetUser()
        {
            this.AspNetUserClaims = new HashSet<AspNetUserClaim>();
            this.AspNetUserLogins = new HashSet<AspNetUserLogin>();
            this.log_ApplicationFormLog = new HashSet<log_ApplicationFormLog>();
            this.tbl_AttachedDocument = new HashSet<tbl_AttachedDocument>();
            this.log_DBContextLog = new HashSet<log_DBContextLog>();
            this.log_CaseLog = new HashSet<log_CaseLog>();
            this.tbl_ApplicationFormRevision = new HashSet<tbl_ApplicationFormRevision>();
            this.tbl_CaseEventParticipant = new HashSet<tbl_CaseEventParticipant>();
            this.tbl_CaseThirdPerson = new HashSet<tbl_CaseThirdPerson>();
            this.tbl_MenuDefinitionToUser = new HashSet<tbl_MenuDefinitionToUser>();
            this.tbl_ReportToUser = new HashSet<tbl_ReportToUser>();
            this.AspNetRoles = new HashSet<AspNetRole>();
            this.tbl_Case = new HashSet<tbl_Case>();
            // A second set of cases for the same user: tbl_Case carries two user references, so a
            // user can be linked to a case through either one, and the suffix alone does not show
            // which.
            this.tbl_Case1 = new HashSet<tbl_Case>();
            this.tbl_ApplicationForm = new HashSet<tbl_ApplicationForm>();
        }
    
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public bool EmailConfirmed { get; set; }
        public string PasswordHash { get; set; }
        public string SecurityStamp { get; set; }
        public string PhoneNumber { get; set; }
        public bool PhoneNumberConfirmed { get; set; }
        public bool TwoFactorEnabled { get; set; }
        /// <summary>
        /// Null means no lockout end is stored; the value is UTC by name only, as nothing here
        /// converts time zones.
        /// </summary>
        public Nullable<System.DateTime> LockoutEndDateUtc { get; set; }
        public bool LockoutEnabled { get; set; }
        /// <summary>
        /// A plain counter; nothing in this class increments, resets or caps it.
        /// </summary>
        public int AccessFailedCount { get; set; }
        public string UserName { get; set; }
        public string EGN { get; set; }
        public string EIK { get; set; }
        public bool IsSignatureLogin { get; set; }
    
        public virtual ICollection<AspNetUserClaim> AspNetUserClaims { get; set; }
        public virtual ICollection<AspNetUserLogin> AspNetUserLogins { get; set; }
        public virtual ICollection<log_ApplicationFormLog> log_ApplicationFormLog { get; set; }
        public virtual ICollection<tbl_AttachedDocument> tbl_AttachedDocument { get; set; }
        public virtual ICollection<log_DBContextLog> log_DBContextLog { get; set; }
        public virtual ICollection<log_CaseLog> log_CaseLog { get; set; }
        public virtual ICollection<tbl_ApplicationFormRevision> tbl_ApplicationFormRevision { get; set; }
        public virtual ICollection<tbl_CaseEventParticipant> tbl_CaseEventParticipant { get; set; }
        public virtual ICollection<tbl_CaseThirdPerson> tbl_CaseThirdPerson { get; set; }
        public virtual ICollection<tbl_MenuDefinitionToUser> tbl_MenuDefinitionToUser { get; set; }
        public virtual ICollection<tbl_ReportToUser> tbl_ReportToUser { get; set; }
        public virtual ICollection<AspNetRole> AspNetRoles { get; set; }
        public virtual ICollection<tbl_Case> tbl_Case { get; set; }
        public virtual ICollection<tbl_Case> tbl_Case1 { get; set; }
        public virtual ICollection<tbl_ApplicationForm> tbl_ApplicationForm { get; set; }
    }
}
