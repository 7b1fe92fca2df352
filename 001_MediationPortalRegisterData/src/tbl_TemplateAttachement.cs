/*
 * Lists one attached document as a template attachment, with an integer OrderNumber for its
 * position.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_TemplateAttachement
    {
        public System.Guid GUID { get; set; }

        public System.Guid AttachedDocumentGUID { get; set; }

        public int OrderNumber { get; set; }

        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }
    }
}
