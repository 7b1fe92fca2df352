/*
 * Marker action filter whose OnActionExecuting only defers to the base ActionFilterAttribute, so
 * tagging an action with it changes nothing in how that action runs.
 */
using MediationPortal.Services.Helpers;
using System.Net.Http;
using System.Web.Mvc;
using ActionFilterAttribute = System.Web.Mvc.ActionFilterAttribute;
using HttpResponseMessage = System.Net.Http.HttpResponseMessage;

namespace MediationPortal.Web.Helpers.ActionFilters
{
    public class ApiAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            base.OnActionExecuting(filterContext);
        }
    }
}
