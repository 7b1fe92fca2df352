/*
 * Stores a person's first, middle and last name and EGN. It links the person to the
 * training-organization representative rows and mediator revision rows that refer to them.
 */
using System;
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{

    public class tbl_Person
    {
        public tbl_Person()
        {
            // Both collections start empty, so a new person can be linked without a null check.
            this.tbl_TrainingOrganizationRepresentative = new HashSet<tbl_TrainingOrganizationRepresentative>();
            this.tbl_MediatorRevision = new HashSet<tbl_MediatorRevision>();
        }
    
        public System.Guid GUID { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string EGN { get; set; }

        public virtual ICollection<tbl_TrainingOrganizationRepresentative> tbl_TrainingOrganizationRepresentative { get; set; }

        public virtual ICollection<tbl_MediatorRevision> tbl_MediatorRevision { get; set; }
    }
}
