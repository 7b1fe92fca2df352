/*
 * Blocks an action unless the current user holds at least one of the eAllowedAction values given
 * to the attribute, and otherwise redirects to Home/Error in the root area.
 */
using AutoMapper;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Implementations;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;

namespace MediationPortal.Web.Helpers.ActionFilters
{
    public class AllowedAction : ActionFilterAttribute
    {
        private readonly eAllowedAction[] _actions;
        private readonly IMapper _mapper;

        public AllowedAction(params eAllowedAction[] Actions) : this(DependencyResolver.Current.GetService(typeof(IMapper)) as IMapper)
        {
            _actions = Actions;
        }
        public AllowedAction(IMapper mapper)
        {
            _mapper = mapper;
        }


        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var service = new UserManagementService(_mapper);

            // Allowed actions are fetched for CustomAppContext.Current.UserId on every call. For
            // example, with attribute values A and B and a user holding only B, the intersection
            // is not empty and the action runs.
            var logedUserActions = service.GetUserAllowedActions(CustomAppContext.Current.UserId);

            var resutl = logedUserActions.Intersect(_actions);
            if (!resutl.Any())
            {
                filterContext.Result = new RedirectToRouteResult(
                    new RouteValueDictionary { { "area", "" }, { "controller", "Home" }, { "action", "Error" } });
            }

            base.OnActionExecuting(filterContext);
        }

    }
}
