/*
 * Filing model for a request against an existing mediator, identified by ModifiedMediatorGuid. It
 * carries the same person, address, contact, training organization, education and list fields as
 * the modify form, plus FormBase's Documents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    /// <summary>
    /// XmlSerializer writes only the public members not marked XmlIgnore. FormBase's bookkeeping
    /// fields are left out, so the XML holds the filed data and Documents.
    /// </summary>
    public class CancelMediatorForm : FormBase
    {
        public Guid? ModifiedMediatorGuid { get; set; }
        public Person PersonInfo { get; set; }
        public FullAddress PermanentAddress { get; set; }
        public FullAddress CurrentAddress { get; set; }
        public FullAddress MailingAddress { get; set; }
        public Contact ContactInfo { get; set; }
        public Guid? TrainingOrganizationGUID { get; set; }
        public List<MediatorEducation> Educations { get; set; }
        public List<Guid> Professions { get; set; }
        public List<Guid> Citizenships { get; set; }
        public List<Guid> ForeignLanguages { get; set; }
        public List<Guid> Specializations { get; set; }
        public List<string> OrganizationMemberships { get; set; }
        public List<string> AdditionalQualifications { get; set; }

        /// <summary>
        /// The lists start empty so they can be appended to without a null check. Professions is
        /// not set here and starts null.
        /// </summary>
        public CancelMediatorForm()
        {
            Educations = new List<MediatorEducation>();
            Citizenships = new List<Guid>();
            ForeignLanguages = new List<Guid>();
            Specializations = new List<Guid>();
            OrganizationMemberships = new List<string>();
            AdditionalQualifications = new List<string>();
            Documents = new List<AttachedDocument>();
        }
    }
}
