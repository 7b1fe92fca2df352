/*
 * Maps the ContentManagement area's one route: a controller segment is required, action defaults
 * to Index and id is optional.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.ContentManagement
{
    public class ContentManagementAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "ContentManagement";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            // Example: ContentManagement/Pages/Edit/ followed by a Guid reaches
            // PagesController.Edit with that value bound to id.
            context.MapRoute(
                "ContentManagement_default",
                 "ContentManagement/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
