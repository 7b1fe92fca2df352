/*
 * Filing model for changes to a registered training organization, named by
 * ModifiedOrganizationGuid. It holds the name, EIK, court registration, representatives,
 * registration and mailing addresses, and contact.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class ModifyOrganizationForm : FormBase
    {
        public Guid? ModifiedOrganizationGuid { get; set; }
        public string OrganizationName { get; set; }
        public string OrganizationEIK { get; set; }
        public string CourtRegistration { get; set; }
        /// <summary>
        /// Kept out of the XML, while the nullable ModifiedOrganizationGuid is serialized with the
        /// form.
        /// </summary>
        [XmlIgnore]
        public Guid TrainingOrganizationGUID { get; set; }

        public List<Person> OrganizationRepresentatives { get; set; }
        public FullAddress RegistrationAddress { get; set; }
        public FullAddress MailingAddress { get; set; }
        public Contact OrganizationContact { get; set; }

        

        /// <summary>
        /// Representatives and Documents start empty, so they can be appended to without a null
        /// check.
        /// </summary>
        public ModifyOrganizationForm()
        {
            OrganizationRepresentatives = new List<Person>();
            Documents = new List<AttachedDocument>();
        }
    }
}
