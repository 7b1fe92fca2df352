/*
 * One dated revision of a mediator's registered data. It points to the mediator, person, status,
 * contact, training organization, source form and up to three addresses. It owns collections of
 * citizenships, languages, memberships, professions, qualifications, specializations and
 * education. The partial class adds readable aliases over the three numbered address navigations,
 * so callers need not know which suffix holds which address.
 */
namespace MediationPortal.RegisterData
{
    using System;
    using System.Collections.Generic;
    
    public partial class tbl_MediatorRevision
    {
        /// <summary>
        /// Alias for tbl_Address; it reads and writes the same reference, so both names always see
        /// the same object.
        /// </summary>
        public tbl_Address PermanentAddress
        {
            get { return tbl_Address; }
            set { tbl_Address = value; }
        }
    
        /// <summary>
        /// Alias for tbl_Address1, sharing one reference in the same way.
        /// </summary>
        public tbl_Address CurrentAddress
        {
            get { return tbl_Address1; }
            set { tbl_Address1 = value; }
        }
    
        /// <summary>
        /// Alias for tbl_Address2, the mailing address.
        /// </summary>
        public tbl_Address MailingAddress
        {
            get { return tbl_Address2; }
            set { tbl_Address2 = value; }
        }
    
        /// <summary>
        /// Starts the seven detail collections empty, so a new revision can take child rows before
        /// it is saved.
        /// </summary>
        public tbl_MediatorRevision()
        {
            this.tbl_MediatorCitizenship = new HashSet<tbl_MediatorCitizenship>();
            this.tbl_MediatorForeignLanguage = new HashSet<tbl_MediatorForeignLanguage>();
            this.tbl_MediatorOrganizationMembership = new HashSet<tbl_MediatorOrganizationMembership>();
            this.tbl_MediatorProfession = new HashSet<tbl_MediatorProfession>();
            this.tbl_MediatorQualification = new HashSet<tbl_MediatorQualification>();
            this.tbl_MediatorSpecialization = new HashSet<tbl_MediatorSpecialization>();
            this.tbl_MediatorEducation = new HashSet<tbl_MediatorEducation>();
        }
    
        public System.Guid GUID { get; set; }
        public System.Guid MediatorGUID { get; set; }
        public System.Guid StatusGUID { get; set; }
        public System.Guid PersonGUID { get; set; }
        /// <summary>
        /// The permanent address id is required, while the current and mailing ids below may be
        /// null; on a new instance it is Guid.Empty until set.
        /// </summary>
        public System.Guid PermanentAddressGUID { get; set; }
        public Nullable<System.Guid> CurrentAddressGUID { get; set; }
        public Nullable<System.Guid> MailingAddressGUID { get; set; }
        public Nullable<System.Guid> ContactGUID { get; set; }
        public Nullable<System.Guid> TrainingOrganizationGUID { get; set; }
        /// <summary>
        /// EffectiveFrom is required, and a null EffectiveTo leaves the period open. IsActive is a
        /// separate flag, not derived from these dates here.
        /// </summary>
        public System.DateTime EffectiveFrom { get; set; }
        public Nullable<System.DateTime> EffectiveTo { get; set; }
        public bool IsActive { get; set; }
        public Nullable<System.Guid> BasedOnFormGUID { get; set; }
    
        public virtual nom_MediatorStatus nom_MediatorStatus { get; set; }
        public virtual tbl_Address tbl_Address { get; set; }
        public virtual tbl_Address tbl_Address1 { get; set; }
        public virtual tbl_Address tbl_Address2 { get; set; }
        public virtual tbl_Contact tbl_Contact { get; set; }
        public virtual tbl_Mediator tbl_Mediator { get; set; }
        public virtual ICollection<tbl_MediatorCitizenship> tbl_MediatorCitizenship { get; set; }
        public virtual ICollection<tbl_MediatorForeignLanguage> tbl_MediatorForeignLanguage { get; set; }
        public virtual ICollection<tbl_MediatorOrganizationMembership> tbl_MediatorOrganizationMembership { get; set; }
        public virtual ICollection<tbl_MediatorProfession> tbl_MediatorProfession { get; set; }
        public virtual ICollection<tbl_MediatorQualification> tbl_MediatorQualification { get; set; }
        public virtual tbl_Person tbl_Person { get; set; }
        public virtual ICollection<tbl_MediatorSpecialization> tbl_MediatorSpecialization { get; set; }
        public virtual tbl_TrainingOrganization tbl_TrainingOrganization { get; set; }
        public virtual ICollection<tbl_MediatorEducation> tbl_MediatorEducation { get; set; }
        public virtual tbl_ApplicationForm tbl_ApplicationForm { get; set; }
    }
}
