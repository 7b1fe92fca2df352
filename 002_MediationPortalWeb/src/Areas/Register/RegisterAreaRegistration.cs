/*
 * Registers the MVC area named Register with one route, so URLs shaped
 * Register/{controller}/{action}/{id} reach this area's controllers, with action defaulting to
 * Index and id optional.
 */
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.Register
{
    public class RegisterAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Register";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Register_default",
                "Register/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
