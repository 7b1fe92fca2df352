/*
 * Describes one menu entry or page: its label, header, URL, HTML content, icon, level, row number
 * and several visibility and system flags. It also links to attachments and to the roles and users
 * it is assigned to. The key Id is a string, so the link rows that refer to it (DefinitionID,
 * MenuDefinitionGUID) hold strings too, and ParentGUID is likewise a string.
 */
using System;
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{

    public class tbl_MenuDefinition
    {
        public tbl_MenuDefinition()
        {
            // The three link collections start empty, so role, user and attachment rows can be
            // added straight away.
            this.tbl_MenuDefinitionAttachment = new HashSet<tbl_MenuDefinitionAttachment>();
            this.tbl_MenuDefinitionToRole = new HashSet<tbl_MenuDefinitionToRole>();
            this.tbl_MenuDefinitionToUser = new HashSet<tbl_MenuDefinitionToUser>();
        }
    
        public string Id { get; set; }

        public string MenuLabel { get; set; }

        public string PageHeader { get; set; }

        public string URL { get; set; }

        public Nullable<int> Level { get; set; }

        public string ParentGUID { get; set; }

        public string SourceCodeViewPath { get; set; }

        public bool IsGloballyVisible { get; set; }

        public Nullable<System.DateTime> LastModificationUTC { get; set; }

        public string LinkInformation { get; set; }

        public string HTMLContent { get; set; }

        public bool IsHidden { get; set; }

        /// <summary>
        /// Null when no row number is set, as distinct from zero.
        /// </summary>
        public Nullable<int> RowNumber { get; set; }

        public string Icon { get; set; }

        public bool Is_Active { get; set; }

        public bool IsSystemPage { get; set; }

        public virtual ICollection<tbl_MenuDefinitionAttachment> tbl_MenuDefinitionAttachment { get; set; }

        public virtual ICollection<tbl_MenuDefinitionToRole> tbl_MenuDefinitionToRole { get; set; }

        public virtual ICollection<tbl_MenuDefinitionToUser> tbl_MenuDefinitionToUser { get; set; }
    }
}
