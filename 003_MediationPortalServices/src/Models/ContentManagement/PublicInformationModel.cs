/*
 * Public detail of one information item: title, date, HTML body and the name of its section.
 */
using System;

namespace MediationPortal.Services.Models.ContentManagement
{
    public class PublicInformationModel
    {
        public string Title { get; set; }
        public DateTime? DateCreated { get; set; }
        public string HTMLContent { get; set; }

        public string SectionName { get; set; }
    }
}
