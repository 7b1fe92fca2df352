/*
 * Gathers a mediator's data for display: names, status, registration number, active flag and
 * creation date, contacts, education entries of type MediatorInfoEducation, text lists for
 * citizenships, professions, languages, specializations, memberships and qualifications, and three
 * FullAddressVM addresses. Only the lists get starting values in the constructor.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorInfoModelView
    {
        public Guid MediatorGUID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string StatusName { get; set; }

        public string RegistrationNumber { get; set; }

        public bool IsActive { get; set; }

        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Unlike in the admin and export models, this contact part is not created in the
        /// constructor, so it is null until assigned.
        /// </summary>
        public Contact MediatorContacts { get; set; }

        public List<MediatorInfoEducation> Educations { get; set; }

        public List<string> Citizenships { get; set; }

        public List<string> Professions { get; set; }

        public List<string> ForeignLanguages { get; set; }

        public List<string> Specializations { get; set; }

        public List<string> OrganizationMemberships { get; set; }

        public string TrainingOrganization { get; set; }

        public List<string> AdditionalQualifications { get; set; }

        public FullAddressVM PermanentAddress { get; set; }

        public FullAddressVM CurrentAddress { get; set; }

        public FullAddressVM MailingAddress { get; set; }

        public string MinisterOrder { get; set; }

        /// <summary>
        /// Empty lists let callers iterate every collection even when nothing was loaded. The
        /// addresses, contacts and text fields stay null.
        /// </summary>
        public MediatorInfoModelView()
        {
            this.Educations = new List<MediatorInfoEducation>();
            this.Citizenships = new List<string>();
            this.Professions = new List<string>();
            this.ForeignLanguages = new List<string>();
            this.Specializations = new List<string>();
            this.OrganizationMemberships = new List<string>();
            this.AdditionalQualifications = new List<string>();
        }
    }
}
