/*
 * Attaches one foreign language, referenced through ForeignLanuageGUID, to one mediator revision.
 * Several languages mean several rows.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorForeignLanguage
    {
        public System.Guid GUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public System.Guid ForeignLanuageGUID { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }

        public virtual nom_ForeignLanguage nom_ForeignLanguage { get; set; }
    }
}
