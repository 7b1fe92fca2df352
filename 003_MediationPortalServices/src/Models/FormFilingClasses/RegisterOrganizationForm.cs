/*
 * Filing model for registering a new training organization: its name, EIK, court registration,
 * representatives, two addresses, contact and payment state.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class RegisterOrganizationForm : FormBase
    {
        public string OrganizationName { get; set; }
        public string OrganizationEIK { get; set; }
        public string CourtRegistration { get; set; }
        /// <summary>
        /// Not nullable and kept out of the XML, so it is Guid.Empty until set.
        /// </summary>
        [XmlIgnore]
        public Guid TrainingOrganizationGUID { get; set; }

        public List<Person> OrganizationRepresentatives { get; set; }
        public FullAddress RegistrationAddress { get; set; }
        public FullAddress MailingAddress { get; set; }
        public Contact OrganizationContact { get; set; }
        /// <summary>
        /// IsPaid defaults to false, and both payment fields are written with the form's XML.
        /// </summary>
        public Boolean IsPaid { get; set; }
        public string PaymentDescription { get; set; }

        public RegisterOrganizationForm()
        {
            OrganizationRepresentatives = new List<Person>();
            Documents = new List<AttachedDocument>();
        }
    }
}
