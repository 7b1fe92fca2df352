/*
 * Names one person as a representative of one training organization revision. The link uses
 * PersonGUID and TrainingOrganizationRevisionGUID, with navigation properties to both.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_TrainingOrganizationRepresentative
    {
        public System.Guid GUID { get; set; }

        public System.Guid TrainingOrganizationRevisionGUID { get; set; }

        public System.Guid PersonGUID { get; set; }

        public virtual tbl_Person tbl_Person { get; set; }

        public virtual tbl_TrainingOrganizationRevision tbl_TrainingOrganizationRevision { get; set; }
    }
}
