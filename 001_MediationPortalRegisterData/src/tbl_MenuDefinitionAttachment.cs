/*
 * Links one menu entry to one attached document. MenuDefinitionGUID is a string because the menu
 * entry's Id is a string.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MenuDefinitionAttachment
    {
        public System.Guid GUID { get; set; }

        public string MenuDefinitionGUID { get; set; }

        public System.Guid AttachedDocumentGUID { get; set; }

        public virtual tbl_AttachedDocument tbl_AttachedDocument { get; set; }

        public virtual tbl_MenuDefinition tbl_MenuDefinition { get; set; }
    }
}
