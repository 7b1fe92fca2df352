/*
 * Stores one qualification of a mediator revision as free text. A revision may have any number of
 * these rows.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorQualification
    {
        public System.Guid GUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public string Qualification { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }
    }
}
