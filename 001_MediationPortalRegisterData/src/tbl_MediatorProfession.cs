/*
 * Attaches one profession, by ProfessionGUID, to one mediator revision, with navigation properties
 * to both ends of the link.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorProfession
    {
        public System.Guid GUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public System.Guid ProfessionGUID { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }

        public virtual nom_Profession nom_Profession { get; set; }
    }
}
