/*
 * Describes one training organization record: status, registration, addresses resolved to names,
 * contact, representatives, minister order and validity dates. Its fields match
 * TrainingOrganizationInfoModelView plus the Representatives list.
 */
using MediationPortal.Services.Models.FormFilingClasses;
using MediationPortal.Services.Models.TrainingOrganizationModels;
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models
{
    public class TrainingOrganizationInfoModel
    {
        public Guid GUID { get; set; }
        public Guid TrainingOrganizationGUID { get; set; }
        public string Name { get; set; }
        public string EIK { get; set; }
        public string CourtRegistration { get; set; }
        public string StatusName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime EffectiveFrom { get; set; }
        /// <summary>
        /// Only EffectiveTo is nullable. DateCreated, EffectiveFrom and MinisterOrderTimestamp
        /// always hold a date, which is DateTime.MinValue if never set.
        /// </summary>
        public DateTime? EffectiveTo { get; set; }
        public FullAddressVM RegistrationAddress { get; set; }
        public FullAddressVM MailingAddress { get; set; }
        public Contact Contact { get; set; }

        public bool IsActive { get; set; }
        /// <summary>
        /// No constructor creates this list, so it is null until assigned.
        /// </summary>
        public List<Person> Representatives { get; set; }

        public string MinisterOrder { get; set; }
        public DateTime MinisterOrderTimestamp { get; set; }
        public Guid? BasedOnFormGUID { get; set; }

        public string FormType { get; set; }

    }
}
