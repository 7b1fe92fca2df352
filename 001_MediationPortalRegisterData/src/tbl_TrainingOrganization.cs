/*
 * Represents a training organization by EIK and registration number, with a creation time and an
 * optional last-modified time. It holds its revision rows and the mediator revisions that refer to
 * it.
 */
using System;
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{

    public class tbl_TrainingOrganization
    {
        public tbl_TrainingOrganization()
        {
            // Both collections start empty, so revisions can be added without a null check.
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
            this.tbl_TrainingOrganizationRevision = new HashSet<tbl_TrainingOrganizationRevision>();
        }
    
        public System.Guid GUID { get; set; }

        public string EIK { get; set; }

        public string RegistrationNumber { get; set; }

        public System.DateTime DateCreated { get; set; }

        public Nullable<System.DateTime> LastModified { get; set; }

        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }

        public virtual ICollection<tbl_TrainingOrganizationRevision> tbl_TrainingOrganizationRevision { get; set; }
    }
}
