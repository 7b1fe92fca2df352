/*
 * Records visits to selected pages. Before an action runs, the filter looks up the controller and
 * action names in a fixed table of LoggableUserActivity entries. On a match, it hands the activity
 * Guid, the client IP and the user id to IActivityTrackingService on a background task, and the
 * request does not wait for that write. The user id comes from CustomAppContext.Current, which
 * AppContextFilter sets, so that context must be in place before this filter runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web.Mvc;
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;

namespace MediationPortal.Web.Helpers.ActionFilters
{
    public class ActivityTracker : ActionFilterAttribute
    {
        /// <summary>
        /// The parameterless constructor fills this with whatever the MVC dependency resolver
        /// returns for IActivityTrackingService, which is null if none is registered.
        /// </summary>
        private readonly IActivityTrackingService _activityTrackingService;

        public ActivityTracker()
            : this(
                DependencyResolver.Current.GetService(typeof(IActivityTrackingService)) as IActivityTrackingService)
        {
        }

        public ActivityTracker(IActivityTrackingService activityTrackingService)
        {
            _activityTrackingService = activityTrackingService;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            // IP, names and user id are read here on the request thread and captured by the
            // lambda, so the background task does not need the request's HttpContext.
            var ip = filterContext.HttpContext.Request.UserHostAddress;
            var actionName = filterContext.ActionDescriptor.ActionName;
            var controllerName = filterContext.ActionDescriptor.ControllerDescriptor.ControllerName;

            // Anonymous visitors are logged under the literal user id Guest.
            var userId = CustomAppContext.Current.IsAuthenticated ? CustomAppContext.Current.UserId : "Guest";

            // Null means the route is not in the table, so nothing is logged.
            var fireForget = HasToLogActivity(controllerName, actionName);

            if (fireForget.HasValue)
            {
                // The task is started and not awaited, so OnActionExecuting returns at once and
                // any exception from the service stays inside that task.
                Task.Run(() => _activityTrackingService.LogUserActivityAsynchrony(fireForget, ip, userId))
                    .ConfigureAwait(false);
            }

            base.OnActionExecuting(filterContext);
        }

        #region Private methods

        /// <summary>
        /// Because the property is expression-bodied, a new list is built on each access. Each
        /// entry pairs a controller with one action, and ApplicationForms appears twice with
        /// different actions.
        /// </summary>
        private static List<LoggableUserActivity> LoggablePaths =>
            new List<LoggableUserActivity>()
            {
                new LoggableUserActivity("RegisterMediator", "Create",
                    BussinessNomenclatures.eUserActivity.VisitCreateRegisterMediator),
                new LoggableUserActivity("RegisterTrainingOrganization", "Create",
                    BussinessNomenclatures.eUserActivity.VisitCreateRegisterOrganization),

                new LoggableUserActivity("ModifyMediator", "Create",
                    BussinessNomenclatures.eUserActivity.VisitCreateModifyMediator),
                new LoggableUserActivity("ModifyTrainingOrganization", "Create",
                    BussinessNomenclatures.eUserActivity.VisitCreateModifyOrganization),

                new LoggableUserActivity("CancelMediator", "Create",
                    BussinessNomenclatures.eUserActivity.VisitCanelModifyMediator),
                new LoggableUserActivity("CancelTrainingOrganization", "Create",
                    BussinessNomenclatures.eUserActivity.VisitCancelModifyOrganization),

                new LoggableUserActivity("Reporting", "Index", BussinessNomenclatures.eUserActivity.VisitReporting),
                new LoggableUserActivity("Mediators", "Index",
                    BussinessNomenclatures.eUserActivity.VisitRegisterMediators),
                new LoggableUserActivity("TrainingOrganizations", "Index",
                    BussinessNomenclatures.eUserActivity.VisitRegisterOrganizations),
                new LoggableUserActivity("ApplicationForms", "MyApplications",
                    BussinessNomenclatures.eUserActivity.VisitMyApplications),
                new LoggableUserActivity("ApplicationForms", "AllApplications",
                    BussinessNomenclatures.eUserActivity.VisitAllApplications),
                new LoggableUserActivity("Nomenclature", "Index",
                    BussinessNomenclatures.eUserActivity.VisitNomenclaturesAdministration),
                new LoggableUserActivity("Account", "ListUsers",
                    BussinessNomenclatures.eUserActivity.VisitUsersAdministration),
            };


        private Guid? HasToLogActivity(string controller, string action)
        {
            // Both sides are lowercased, so a request to mediators/index matches the
            // Mediators/Index entry, and the first match wins.
            var match = LoggablePaths.FirstOrDefault(x =>
                x.Controller.ToLower() == controller.ToLower() && x.Action.ToLower() == action.ToLower());
            return match?.UserActivity;
        }

        #endregion
    }

    /// <summary>
    /// Holds one row of the table: a controller name, an action name and the activity Guid logged
    /// when that pair is visited.
    /// </summary>
    public class LoggableUserActivity
    {
        public LoggableUserActivity(string controller, string action, Guid activity)
        {
            Controller = controller;
            Action = action;
            UserActivity = activity;
        }

        public string Controller { get; set; }
        public string Action { get; set; }
        public Guid UserActivity { get; set; }
    }
}
