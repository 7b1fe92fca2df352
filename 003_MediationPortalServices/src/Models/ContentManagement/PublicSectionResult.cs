/*
 * Names a section and pairs the list of its items in Data with a separate Total count.
 */
using System.Collections.Generic;

namespace MediationPortal.Services.Models.ContentManagement
{
    public class PublicSectionResult
    {
        public string SectionName { get; set; }
        public List<PublicInformationListModel> Data { get; set; }
        public int Total { get; set; }
    }
}
