/*
 * Links one information entry to one attached document. Each GUID sits beside its matching
 * navigation object, and nothing here keeps the two in sync.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_InformationAttachment
    {
        public System.Guid GUID { get; set; }

        public System.Guid InformationGUID { get; set; }

        public System.Guid AttachedDocumentGUID { get; set; }

        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }

        public virtual tbl_Information tbl_Information { get; set; }
    }
}
