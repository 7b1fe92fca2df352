/*
 * Holds the full public profile of one mediator: names, status, registration number and dates,
 * contacts, three addresses, citizenships, professions, languages, specializations, memberships,
 * training organization, qualifications and educations, plus the form and user it is linked to.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorInfoModel
    {
        public Guid MediatorGUID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string StatusName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime DateCreated { get; set; }
        public Contact MediatorContacts { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// The permanent, current and mailing addresses are each a separate FullAddressVM.
        /// </summary>
        public FullAddressVM PermanentAddress { get; set; }
        public FullAddressVM CurrentAddress { get; set; }
        public FullAddressVM MailingAddress { get; set; }
        public List<string> Citizenships { get; set; }
        public List<string> Professions { get; set; }
        public List<string> ForeignLanguages { get; set; }
        public List<string> Specializations { get; set; }
        public List<string> OrganizationMemberships { get; set; }
        public string TrainingOrganization { get; set; }
        public List<string> AdditionalQualifications { get; set; }
        /// <summary>
        /// Each entry pairs an education degree with a field and a professional direction, all
        /// stored as text.
        /// </summary>
        public List<MediatorInfoEducation> Educations { get; set; }
        public string MinisterOrder { get; set; }
        public bool IsPrimaryMediator { get; set; }
        public string MediatorUserId { get; set; }
        /// <summary>
        /// Both are nullable, so a profile can carry no source form and no effective date.
        /// </summary>
        public Guid? BasedOnFormGUID { get; set; }
        public DateTime? EffectiveFrom { get; set; }

        public string FormType { get; set; }
    }
}
