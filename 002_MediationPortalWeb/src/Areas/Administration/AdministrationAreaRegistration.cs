/*
 * Maps the Administration area's one route: the controller segment is required, action defaults to
 * Index and id may be left out.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.Administration
{
    public class AdministrationAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Administration";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            // Example: Administration/Index resolves to IndexController.Index with no id.
            context.MapRoute(
                "Administration_default",
                "Administration/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
