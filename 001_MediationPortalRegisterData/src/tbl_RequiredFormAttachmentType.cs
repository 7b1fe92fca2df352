/*
 * Pairs an application form type with an attached-document type. Mandatory tells whether that
 * attachment is required or optional.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_RequiredFormAttachmentType
    {
        public System.Guid GUID { get; set; }

        public System.Guid FormTypeGUID { get; set; }

        public System.Guid AttachedDocumentTypeGUID { get; set; }

        public bool Mandatory { get; set; }

        public virtual nom_AttachedDocumentType nom_AttachedDocumentType { get; set; }

        public virtual nom_ApplicationFormType nom_ApplicationFormType { get; set; }
    }
}
