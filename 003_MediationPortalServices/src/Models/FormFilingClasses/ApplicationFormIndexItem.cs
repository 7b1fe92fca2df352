/*
 * Holds one row of an application form listing: the form type by name and GUID, two applicant name
 * fields, and the created, last modified and registered times, added to whatever FormBase carries.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class ApplicationFormIndexItem : FormBase
    {
        public string FormTypeName { get; set; }

        public Guid FormTypeGUID { get; set; }

        public string ApplicantName { get; set; }

        public string ApplicantNameApplication { get; set; }

        public DateTime DateCreated { get; set; }
       
        /// <summary>
        /// Both this and DateRegistered are nullable, unlike DateCreated, so a row can carry no
        /// value for them.
        /// </summary>
        public DateTime? DateLastModified { get; set; }
       
        public DateTime? DateRegistered { get; set; }
    }
}
