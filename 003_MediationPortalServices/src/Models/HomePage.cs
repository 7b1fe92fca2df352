/*
 * Gathers home page data: a menu content definition, a list of section infos and a list of latest
 * articles.
 */
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Models.Enums;

using System.Collections.Generic;



namespace MediationPortal.Services.Models
{
    public class HomePage
    {
        public MenuPublicDefinition Content { get; set; }

        public List<SectionInfo> Sections { get; set; }

        public List<PublicInformationListModel> LatestArticles { get; set; }
    }
}
