/*
 * Filing model for registering a new mediator. It holds person, address, contact, training
 * organization, education and list data, payment state and certificate download data, alongside
 * FormBase's identity fields and Documents.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class RegisterMediatorForm : FormBase
    {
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
        /// The payment fields and the certificate fields below have no XmlIgnore, so they are
        /// serialized with the filed data.
        /// </summary>
        public Boolean IsPaid { get; set; }
        public string PaymentDescription { get; set; }

        //Cerificates
        public Guid CertificateGUID { get; set; }
        /// <summary>
        /// These are not nullable, so an unset DownloadedAt is DateTime.MinValue and an unset
        /// CertificateGUID is Guid.Empty, never null.
        /// </summary>
        public DateTime DownloadedAt { get; set; }
        public Boolean IsDownloaded { get; set; }

        /// <summary>
        /// Professions is left null, while the other lists and Documents start empty.
        /// </summary>
        public RegisterMediatorForm()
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
