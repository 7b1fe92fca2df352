/*
 * Registers the Mediation MVC area so that URLs of the form Mediation/{controller}/{action}/{id}
 * reach its controllers, with Index as the default action and id optional.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.Mediation
{
    public class MediationAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Mediation";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Mediation_default",
                "Mediation/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
