/*
 * One row of a public information listing: title, short description, creation date and link.
 */
using System;

namespace MediationPortal.Services.Models.ContentManagement
{
    public class PublicInformationListModel
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime? DateCreated { get; set; }
        public string URL { get; set; }

    }
}
