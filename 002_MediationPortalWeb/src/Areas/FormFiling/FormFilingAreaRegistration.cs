/*
 * Registers the FormFiling area with one route that has no default controller, so a URL must name
 * one, as in FormFiling/ApplicationForms/MyApplications.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.FormFiling
{
    public class FormFilingAreaRegistration : AreaRegistration
    {
        public override string AreaName
        {
            get
            {
                return "FormFiling";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context)
        {
            context.MapRoute(
                "FormFiling_default",
                "FormFiling/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
