using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using MediationPortal.Web.App_Start;
using MediationPortal.Web.Helpers.ActionFilters;

namespace MediationPortal.Web
{
    /// <summary>
    /// The web application: sets the dependency resolver, registers the areas, the global filters, the attribute routes and the default
    /// route.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            DependencyResolver.SetResolver(new DependencyConfig());
            AreaRegistration.RegisterAllAreas();
            // AppContextFilter first: ActivityTracker and AllowedAction read CustomAppContext.Current.
            GlobalFilters.Filters.Add(new AppContextFilter());
            GlobalFilters.Filters.Add(new ActivityTracker());
            GlobalFilters.Filters.Add(new OperationResultExceptionFilter());
            GlobalFilters.Filters.Add(new RequestContextFilter());
            RegisterRoutes(RouteTable.Routes);
        }

        /// <summary>
        /// Mono runs the rest of an async action, and so its result, without HttpContext.Current, which the
        /// view engine reads; the result gets the request's context back.
        /// </summary>
        private class RequestContextFilter : ActionFilterAttribute
        {
            public override void OnResultExecuting(ResultExecutingContext filterContext)
            {
                if (HttpContext.Current == null)
                {
                    HttpContext.Current = filterContext.HttpContext.ApplicationInstance.Context;
                }
            }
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
