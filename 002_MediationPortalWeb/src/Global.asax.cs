using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MediationPortal.Web.App_Start;

namespace MediationPortal.Web
{
    /// <summary>
    /// The web application: sets the dependency resolver, registers the areas, the attribute routes and the default
    /// route.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            DependencyResolver.SetResolver(new DependencyConfig());
            AreaRegistration.RegisterAllAreas();
            RegisterRoutes(RouteTable.Routes);
        }

        public static void RegisterRoutes(RouteCollection routes)
        {
            routes.IgnoreRoute("{resource}.axd/{*pathInfo}");
            routes.MapMvcAttributeRoutes();
            routes.MapRoute(
                name: "Default",
                url: "{controller}/{action}/{id}",
                defaults: new { controller = "Home", action = "Index", id = UrlParameter.Optional },
                namespaces: new[] { "MediationPortal.Web.Controllers" }
            );
        }
    }
}
