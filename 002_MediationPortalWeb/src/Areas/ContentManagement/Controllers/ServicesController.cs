/*
 * Runs the CMS services editor and serves mediators' privacy statements. The editor side lists
 * services, reads one service's details, shows the edit view, saves a service and deletes a
 * service attachment, and each of these needs the CMS administrator or super admin permission. The
 * privacy-statement side returns the current statement to anyone and a signed statement to
 * mediators and admins. Every JSON action passes its arguments to the content-management service
 * and returns the result as JSON.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Helpers.ActionFilters;
using System;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.ContentManagement.Controllers
{
    [Authorize]
    public class ServicesController : Controller
    {
        private readonly IContentManagementService _contentManagementService;

        public ServicesController()
        {

        }

        public ServicesController(IContentManagementService contentManagementService)
        {
            _contentManagementService = contentManagementService;
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetServices()
        {
            var result = _contentManagementService.GetServices();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Index()
        {
            return View("AllServices");
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetServiceDetails(Guid id)
        {
            var result = _contentManagementService.GetServiceDetails(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Edit(string id)
        {
            return this.View("ModifyService");
        }

        [HttpPost]
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult SubmitService(ServicesViewModel model)
        {
            // The posted ServicesViewModel goes to ArchiveAndUpdateService unchanged; this action
            // adds no validation of its own.
            var result = _contentManagementService.ArchiveAndUpdateService(model);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// AllowAnonymous overrides the class-level Authorize, so this action answers requests with
        /// no signed-in user.
        /// </summary>
        [AllowAnonymous]
        public JsonResult GetMediatorsPrivacyStatement()
        {
            var result = _contentManagementService.GetMediatorsPrivacyStatement();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.Mediator,eAllowedAction.Admin)]
        public JsonResult GetMediatorsSignedPrivacyStatement(Guid privacyStatementGuid)
        {
            // The Guid picks which signed statement to return; unlike the editor actions, this one
            // is open to the mediator and admin roles rather than the CMS roles.
            var result = _contentManagementService.GetMediatorsSignedPrivacyStatement(privacyStatementGuid);
            return Json(result, JsonRequestBehavior.AllowGet);
        } 

        [HttpPost]
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult DeleteServiceFile(Guid serviceGuid, Guid attachmentGuid)
        {
            var result = _contentManagementService.DeleteServiceFile(serviceGuid, attachmentGuid);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }

}
