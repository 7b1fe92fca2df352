/*
 * Represents a mediator by GUID and registration number, with a creation time and an optional
 * last-modified time. Citizenship, education, languages and similar details attach to its revision
 * rows, not to this record.
 */
using System;
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{

    public class tbl_Mediator
    {
        public tbl_Mediator()
        {
            // Both collections start empty, so a new mediator can take revisions and case links
            // without a null check.
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
            this.tbl_CaseMediator = new HashSet<tbl_CaseMediator>();
        }
    
        public System.Guid GUID { get; set; }

        public string RegistrationNumber { get; set; }

        public System.DateTime DateCreated { get; set; }

        /// <summary>
        /// Null when no modification time has been recorded.
        /// </summary>
        public Nullable<System.DateTime> LastModified { get; set; }

        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }

        public virtual ICollection<tbl_CaseMediator> tbl_CaseMediator { get; set; }
    }
}
