/*
 * One dated revision of a training organization's data: its name, status, registration and mailing
 * addresses, contact, source form and representatives. Aliases give names to the two numbered
 * address navigations.
 */
namespace MediationPortal.RegisterData
{
    using System;
    using System.Collections.Generic;
    
    public partial class tbl_TrainingOrganizationRevision
    {
        /// <summary>
        /// RegistrationAddress and MailingAddress read and write tbl_Address and tbl_Address1
        /// directly, sharing one reference each.
        /// </summary>
        public tbl_Address RegistrationAddress
        {
            get { return tbl_Address; }
            set { tbl_Address = value; }
        }
    
        public tbl_Address MailingAddress
        {
            get { return tbl_Address1; }
            set { tbl_Address1 = value; }
        }
    
        public tbl_TrainingOrganizationRevision()
        {
            this.tbl_TrainingOrganizationRepresentative = new HashSet<tbl_TrainingOrganizationRepresentative>();
        }
    
        public System.Guid GUID { get; set; }
        public System.Guid TrainingOrganizationGUID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Unlike the mediator revision, the status and both address ids are nullable, so a
        /// revision may be saved without them.
        /// </summary>
        public Nullable<System.Guid> StatusGUID { get; set; }
        public Nullable<System.Guid> RegistrationAddressGUID { get; set; }
        public Nullable<System.Guid> MailingAddressGUID { get; set; }
        public Nullable<System.Guid> ContactGUID { get; set; }
        /// <summary>
        /// A null EffectiveTo leaves the period open; IsActive is stored, not computed from these
        /// dates.
        /// </summary>
        public System.DateTime EffectiveFrom { get; set; }
        public Nullable<System.DateTime> EffectiveTo { get; set; }
        public bool IsActive { get; set; }
        public Nullable<System.Guid> BasedOnFormGUID { get; set; }
    
        public virtual nom_TrainingOrganizationStatus nom_TrainingOrganizationStatus { get; set; }
        public virtual tbl_Address tbl_Address { get; set; }
        public virtual tbl_Address tbl_Address1 { get; set; }
        public virtual tbl_Contact tbl_Contact { get; set; }
        public virtual ICollection<tbl_TrainingOrganizationRepresentative> tbl_TrainingOrganizationRepresentative { get; set; }
        public virtual tbl_TrainingOrganization tbl_TrainingOrganization { get; set; }
        public virtual tbl_ApplicationForm tbl_ApplicationForm { get; set; }
    }
}
