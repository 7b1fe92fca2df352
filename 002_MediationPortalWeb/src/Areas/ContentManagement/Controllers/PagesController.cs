/*
 * Runs the CMS page editor. It has views for listing, creating, editing and showing one page, and
 * JSON actions that save a page, read a page's data, list all pages and delete a file attached to
 * a page. Pages travel as MenuDefinition models through the content-management service. The class
 * requires sign-in, and every action except GetPageData also needs the CMS administrator or super
 * admin permission.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers.ActionFilters;
using System;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.ContentManagement.Controllers
{
    [Authorize]
    public class PagesController : BaseController
    {
        private readonly IContentManagementService _contentManagementService;

        public PagesController()
        {

        }

        public PagesController(IContentManagementService contentManagementService)
        {
            _contentManagementService = contentManagementService;
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Index()
        {
            return View("AllPages");
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Create()
        {
            return View("CreatePage");
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult Edit(Guid id)
        {
            // When id equals Guid.Empty, ViewBag.id stays unset and the view reads it as null; any
            // other value is passed through.
            if (id != Guid.Empty)
            {
                ViewBag.id = id;
            }

            return this.View("ModifyPage");
        }

        [HttpPost]
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult SubmitPage(MenuDefinition page)
        {
            var result = _contentManagementService.SubmitPage(page);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// With no AllowedAction attribute, this action is bound only by the class's Authorize
        /// requirement and whatever applies globally.
        /// </summary>
        public JsonResult GetPageData(Guid id)
        {
            var result = _contentManagementService.GetPageData(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult AllPages()
        {
            var result = _contentManagementService.AllPages();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public ActionResult GetPage(string id)
        {
            // The page content reaches the view through ViewBag.GetPageContent, and the view is
            // found by the action name GetPage; id goes to the service as an unparsed string.
            ViewBag.GetPageContent = _contentManagementService.GetPage(id);
            return View();
        }
        [HttpPost]
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult DeletePageFile(Guid pageGuid, Guid attachmentGuid)
        {
            var result = _contentManagementService.DeletePageFile(pageGuid, attachmentGuid);
            return Json(result, JsonRequestBehavior.AllowGet);
        }


    }
}
