/*
 * Records one organization that a mediator revision belongs to. The organization is stored as
 * free-text Name, not as a reference to another record.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorOrganizationMembership
    {
        public System.Guid GUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public string Name { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }
    }
}
