/*
 * Holds one information entry with its title, HTML content, description, URL, author, active flag
 * and creation time. SectionGUID links it to a section, and attachment rows link it to documents.
 */
using System;
using System.Collections.Generic;
    
namespace MediationPortal.RegisterData
{

    public class tbl_Information
    {
        public tbl_Information()
        {
            // Starts the attachment collection empty, so callers can add to it without a null
            // check.
            this.tbl_InformationAttachment = new HashSet<tbl_InformationAttachment>();
        }
        public System.Guid GUID { get; set; }

        public string Title { get; set; }

        public bool IsActive { get; set; }

        public System.DateTime DateCreated { get; set; }

        public string Author { get; set; }

        public string HTMLContent { get; set; }

        public string Description { get; set; }

        public string URL { get; set; }

        public System.Guid SectionGUID { get; set; }

        public virtual nom_Section nom_Section { get; set; }

        public virtual ICollection<tbl_InformationAttachment> tbl_InformationAttachment { get; set; }
    }
}
