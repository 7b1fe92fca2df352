/*
 * Gives support staff an admin view of mediators: a list page, an edit page, and JSON actions to
 * search mediators, load one mediator's full details, save edits, save the incoming number, and
 * fill the organization and status lookups. The class-level attributes cover every action, so each
 * requires sign-in and the Support permission. Each JSON action forwards its arguments to the
 * mediators service and serializes the result unchanged.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Helpers.ActionFilters;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.Administration.Controllers
{
    [Authorize]
    [AllowedAction(eAllowedAction.Support)]
    public class MediatorsForAdminsController : Controller
    {
        private readonly IMediatorsService _mediatorsService;

        public MediatorsForAdminsController()
        {

        }

        /// <summary>
        /// Only this constructor sets the service field, and the JSON actions rely on it having
        /// been set.
        /// </summary>
        public MediatorsForAdminsController(IMediatorsService service)
        {
            _mediatorsService = service;
        }

        public ActionResult List()
        {
            return View("MediatorsList");
        }

        /// <summary>
        /// page, perpage and the bound filters go through unchecked, so paging rules such as the
        /// first page number belong to the service.
        /// </summary>
        public JsonResult SearchMediators(int page, int perpage, MediatorFilters filters)
        {
            var result = _mediatorsService.SearchMediatorsByAdmin(page, perpage, filters);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Edit()
        {
            return View("EditMediator");
        }

        public JsonResult GetMediatorFullDetails(Guid id)
        {
            var result = _mediatorsService.GetMediatorFullDetailsAdministrator(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public JsonResult Save(MediatorAdminModel mediator)
        {
            var result = _mediatorsService.SaveMediatorByAdmin(mediator);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public async Task<JsonResult> SaveIncomingNumber(MediatorAdminModel mediator)
        {
            // The save is awaited before serializing, so the response holds the service's finished
            // result rather than a task.
            var result = await _mediatorsService.SaveMediatorIncomingNumberByAdmin(mediator);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetOrganizations()
        {
            return Json(_mediatorsService.GetOrganizations(), JsonRequestBehavior.AllowGet);
        }

        public JsonResult GetMediatorStatuses()
        {
            return Json(_mediatorsService.GetMediatorStatuses(), JsonRequestBehavior.AllowGet);
        }
    }
}
