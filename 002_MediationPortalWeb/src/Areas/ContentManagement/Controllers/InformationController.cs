/*
 * Backs the information-content editor. It has three views (list, create and edit) and JSON
 * actions to submit an item, list items, read one item's content by Guid and list sections. Every
 * action needs sign-in and the CMS administrator or super admin permission. The JSON actions pass
 * their input straight to the information service and return its result as JSON.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Helpers.ActionFilters;
using System;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.ContentManagement.Controllers
{
    [Authorize]
    public class InformationController : Controller
    {
        private readonly IInformationService _informationService;

        public InformationController()
        {

        }

        public InformationController(IInformationService informationService)
        {
            // Only this constructor sets the service, which every JSON action below calls.
            _informationService = informationService;
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Index()
        {
            return View();
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Create()
        {
            return View("Create");
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Edit(string id)
        {
            // No model or id is handed to the view here; an item's content is served separately by
            // GetInfoContent.
            return this.View("Edit");
        }

        [HttpPost]
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult SubmitInformation(InformationModel info)
        {
            var result = _informationService.SubmitInformation(info);
            // Page scripts call this over POST only; GET requests are not routed to this action.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetInformations()
        {
            var result = _informationService.GetInformations();
            return Json(result, JsonRequestBehavior.AllowGet);

        }
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetInfoContent(Guid id)
        {
            var result = _informationService.GetInfoContent(id);
            return Json(result, JsonRequestBehavior.AllowGet);

        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetSections()
        {
            var result = _informationService.GetSections();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
