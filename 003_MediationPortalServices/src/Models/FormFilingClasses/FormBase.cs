/*
 * Base class for the filing forms. It holds the form's identity, status, numbering, applicant and
 * correction links, all marked XmlIgnore, plus the Documents list, which is the only member
 * XmlSerializer writes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class FormBase
    {
        [XmlIgnore]
        public Guid? GUID { get; set; }
        [XmlIgnore]
        public Guid? FormStatusGUID { get; set; }
        [XmlIgnore]
        public string FormStatusName { get; set; }
        [XmlIgnore]
        public string InternalNumber { get; set; }
        [XmlIgnore]
        public string IncomingNumber { get; set; }
        [XmlIgnore]
        public string ApplicantUserId { get; set; }
        [XmlIgnore]
        public Guid? CorrectingApplicationGUID { get; set; }
        [XmlIgnore]
        public Guid? CorrectiveToApplicationFormGUID { get; set; }
        [XmlIgnore]
        public string CorrectiveToApplicationFormInternalNumber { get; set; }
        /// <summary>
        /// The mediator and organization form constructors set this to an empty list; FormBase
        /// itself leaves it null.
        /// </summary>
        public List<AttachedDocument> Documents { get; set; }
    }
}
