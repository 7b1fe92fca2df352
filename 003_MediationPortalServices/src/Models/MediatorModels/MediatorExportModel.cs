/*
 * Carries a mediator's data in the shape used for export. It mirrors MediatorAdminModel but holds
 * professions, citizenships, languages and specializations as strings and addresses as
 * FullAddressVM, and it adds the creation date, a training organization text and a single-string
 * mailing address. The constructor fills in only the collections and the person and contact parts.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorExportModel
    {
        public Guid GUID { get; set; }

        public Guid MediatorGUID { get; set; }

        public Person PersonInfo { get; set; }

        public Contact ContactInfo { get; set; }

        public Guid? TrainingOrganizationGUID { get; set; }

        public List<MediatorEducation> Educations { get; set; }

        public List<string> Professions { get; set; }

        public List<string> Citizenships { get; set; }

        public List<string> ForeignLanguages { get; set; }

        public List<string> Specializations { get; set; }

        public List<string> OrganizationMemberships { get; set; }

        public List<string> AdditionalQualifications { get; set; }

        public FullAddressVM PermanentAddress { get; set; }

        public FullAddressVM CurrentAddress { get; set; }

        public FullAddressVM MailingAddress { get; set; }

        public string RegistrationNumber { get; set; }

        /// <summary>
        /// This is a non-nullable DateTime, so an instance that never has it set holds
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime DateCreated { get; set; }

        public string MinisterOrder { get; set; }

        public string TrainingOrganization { get; set; }

        /// <summary>
        /// This sits next to the structured MailingAddress, but nothing here builds one from the
        /// other, so each must be filled on its own.
        /// </summary>
        public string FullMailingAddress { get; set; }

        public MediatorExportModel()
        {
            this.PersonInfo = new Person();
            this.ContactInfo = new Contact();
            this.Educations = new List<MediatorEducation>();
            this.Citizenships = new List<string>();
            this.ForeignLanguages = new List<string>();
            this.Professions = new List<string>();
            this.Specializations = new List<string>();
            this.OrganizationMemberships = new List<string>();
            this.AdditionalQualifications = new List<string>();
        }
    }
}
