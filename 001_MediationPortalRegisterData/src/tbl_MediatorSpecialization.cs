/*
 * Attaches one specialization, by SpecializationGUID, to one mediator revision. Multiple
 * specializations are stored as multiple rows.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorSpecialization
    {
        public System.Guid GUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public System.Guid SpecializationGUID { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }

        public virtual nom_Specialization nom_Specialization { get; set; }
    }
}
