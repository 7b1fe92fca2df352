/*
 * Holds a mediator's editable record: person and contact data, education entries, Guid selections
 * for professions, citizenships, languages and specializations, free-text memberships and
 * qualifications, three addresses and registration fields. The constructor gives every collection
 * and the person and contact parts a starting value, so code can add items or set nested fields on
 * a fresh instance without null checks.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorAdminModel
    {
        public Guid GUID { get; set; }

        public Guid MediatorGUID { get; set; }

        public Person PersonInfo { get; set; }

        public Contact ContactInfo { get; set; }

        public Guid? TrainingOrganizationGUID { get; set; }

        public List<MediatorEducation> Educations { get; set; }

        public List<Guid> Professions { get; set; }

        public List<Guid> Citizenships { get; set; }

        public List<Guid> ForeignLanguages { get; set; }

        public List<Guid> Specializations { get; set; }

        public List<string> OrganizationMemberships { get; set; }

        public List<string> AdditionalQualifications { get; set; }

        public FullAddress PermanentAddress { get; set; }

        public FullAddress CurrentAddress { get; set; }

        public FullAddress MailingAddress { get; set; }

        public string RegistrationNumber { get; set; }

        public string MinisterOrder { get; set; }

        public string IncomingNumber { get; set; }

        /// <summary>
        /// The three addresses and TrainingOrganizationGUID stay null. IncomingNumber starts as an
        /// empty string, while RegistrationNumber and MinisterOrder start as null.
        /// </summary>
        public MediatorAdminModel()
        {
            this.PersonInfo = new Person();
            this.ContactInfo = new Contact();
            this.Educations = new List<MediatorEducation>();
            this.Citizenships = new List<Guid>();
            this.ForeignLanguages = new List<Guid>();
            this.Professions = new List<Guid>();
            this.Specializations = new List<Guid>();
            this.OrganizationMemberships = new List<string>();
            this.AdditionalQualifications = new List<string>();
            this.IncomingNumber = "";
        }
    }
}
