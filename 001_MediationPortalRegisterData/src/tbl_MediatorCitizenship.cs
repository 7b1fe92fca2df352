/*
 * Attaches one citizenship value to one mediator revision. A revision with several citizenships
 * has several of these rows, each with its own GUID.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorCitizenship
    {
        public System.Guid GUID { get; set; }

        public System.Guid CitizenshipGUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }

        public virtual nom_Citizenship nom_Citizenship { get; set; }
    }
}
