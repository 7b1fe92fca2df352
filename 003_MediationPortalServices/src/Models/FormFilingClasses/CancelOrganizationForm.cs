/*
 * Filing model for a request about an existing training organization, named by
 * CanceledOrganizationGuid. It holds the organization's name, EIK, court registration,
 * representatives, two addresses and contact.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class CancelOrganizationForm : FormBase
    {
        public Guid? CanceledOrganizationGuid { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationEIK { get; set; }
        public string CourtRegistration { get; set; }
        /// <summary>
        /// Kept out of the XML, while the nullable CanceledOrganizationGuid is serialized.
        /// </summary>
        [XmlIgnore]
        public Guid TrainingOrganizationGUID { get; set; }

        public List<Person> OrganizationRepresentatives { get; set; }
        public FullAddress RegistrationAddress { get; set; }
        public FullAddress MailingAddress { get; set; }
        public Contact OrganizationContact { get; set; }

        /// <summary>
        /// Representatives and Documents start as empty lists, so they can be appended to without a
        /// null check.
        /// </summary>
        public CancelOrganizationForm()
        {
            OrganizationRepresentatives = new List<Person>();
            Documents = new List<AttachedDocument>();
        }


    }
}
