/*
 * Serves the FormFiling pages that list application forms, and the JSON endpoints those pages load
 * their data from. The page actions only return views, and each Get action forwards to the
 * injected application form index service and returns its result as JSON. The user-scoped queries
 * pass the id from CustomAppContext.Current. The all-applications page and its data endpoint carry
 * the same AllowedAction list.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers.ActionFilters;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.FormFiling.Controllers
{
    /// <summary>
    /// The class-level Authorize attribute makes every action here, the JSON endpoints included,
    /// reject unauthenticated requests.
    /// </summary>
    [Authorize]
    public class ApplicationFormsController : BaseController
    {
        private readonly IApplicationFormIndexService _formIndexService;
        /// <summary>
        /// This constructor leaves the service null, so the Get actions work only when the
        /// controller is built through the injecting constructor.
        /// </summary>
        public ApplicationFormsController() { }

        public ApplicationFormsController(IApplicationFormIndexService formIndexService)
        {
            _formIndexService = formIndexService;
        }

        public ActionResult MyApplications()
        {
            return View();
        }

        [AllowedAction(eAllowedAction.AddNewApplication,
                     eAllowedAction.ToggleIsDeleted,
                     eAllowedAction.EditApplication,
                     eAllowedAction.WorkResult,
                     eAllowedAction.CaseInterview,
                     eAllowedAction.EditEvaluation)]
        public ActionResult AllApplications()
        {
            return View();
        }

        public JsonResult GetMyApplications()
        {
            var res = _formIndexService.GetMyApplicationForms(CustomAppContext.Current.UserId);
            // AllowGet is needed because MVC's Json result refuses GET requests by default; every
            // JSON action below sets it for the same reason.
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.AddNewApplication,
                      eAllowedAction.ToggleIsDeleted,
                      eAllowedAction.EditApplication,
                      eAllowedAction.WorkResult,
                      eAllowedAction.CaseInterview,
                      eAllowedAction.EditEvaluation)]
        public JsonResult GetAllApplications(int page, int perpage, ApplicationFilters filters)
        {
            // page and perpage are passed on as given, and the service gets the current user id
            // along with the filters.
            var res = _formIndexService.GetAllApplicationForms(page, perpage, filters, CustomAppContext.Current.UserId);
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetApplicationFormStatuses()
        {
            var res = _formIndexService.GetApplicationFormStatuses();
            return Json(res, JsonRequestBehavior.AllowGet);
        }

    }
}
