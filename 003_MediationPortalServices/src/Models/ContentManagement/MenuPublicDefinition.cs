/*
 * Holds the public view of a menu page: only its header, HTML body and last change time. The row
 * constructor copies those three fields from tbl_MenuDefinition and leaves the rest of the row
 * behind.
 */
using MediationPortal.RegisterData;
using System;

namespace MediationPortal.Services.Models.ContentManagement
{
    public class MenuPublicDefinition
    {
        public string PageHeader { get; set; }
        public string HTMLContent { get; set; }
        public DateTime? LastModificationUTC { get; set; }
        public MenuPublicDefinition()
        {
            
        }

        public MenuPublicDefinition(tbl_MenuDefinition model)
        {
            this.PageHeader = model.PageHeader;
            this.HTMLContent = model.HTMLContent;
            this.LastModificationUTC = model.LastModificationUTC;
        }
    }
}
