/*
 * Manages navigation menu definitions. It has a Menus page, a paged listing for navigation, and
 * actions to read one definition by Guid and to create, update and delete definitions, plus
 * dropdown sources for sub menus, main menus and roles. Each action forwards to the
 * content-management service and returns its result as JSON. Create, update and delete accept POST
 * only, while the reads answer GET.
 */
using MediationPortal.Services.Models.ContentManagement;
using MediationPortal.Services.Services.Interfaces;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers.ActionFilters;
using System;
using System.Web.Mvc;

namespace MediationPortal.Web.Areas.ContentManagement.Controllers
{
    using MediationPortal.Services.Helpers;
    public class MenuController : BaseController
    {
        private readonly IContentManagementService _contentManagementService;

        public MenuController()
        {
        }

        public MenuController(IContentManagementService contentManagementService)
        {
            _contentManagementService = contentManagementService;
        }
        public ActionResult Index()
        {
            return View("Menus");
        }

        /// <summary>
        /// isGloballyVisible is passed on as is, so a null from an absent parameter is left for the
        /// service to interpret; page and pageSize fall back to 1 and 10, so a request with only
        /// page=3 asks the service for the third page of ten.
        /// </summary>
        public JsonResult GetMenuDefinitions(bool? isGloballyVisible, int page = 1, int pageSize = 10)
        {
            var result = _contentManagementService.GetMenuDefinitionsForNavigation(isGloballyVisible, page, pageSize);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetSingleMenuDefinitions(Guid id)
        {
            var result = _contentManagementService.GetSingleMenuDefinition(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        [HttpPost]
        public JsonResult CreateMenuDefinition(MenuDefinition model)
        {
            // Create and update both bind a MenuDefinition from the posted data and return the
            // service's result unchanged, adding no checks of their own.
            var result = _contentManagementService.CreateMenuDefinition(model);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        [HttpPost]
        public JsonResult UpdateMenuDefinition(MenuDefinition model)
        {
            var result = _contentManagementService.UpdateMenuDefinition(model);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        [HttpPost]
        public JsonResult DeleteMenuDefinition(string id)
        {
            // The id arrives as a string rather than a Guid, so no binding check happens here;
            // parsing it and handling a missing id are left to the service.
            var result = _contentManagementService.DeleteMenuDefinition(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetSubMenuDefinitionsDropdown()
        {
            var result = _contentManagementService.GetSubMenuDefinitionsDropdown();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetMainMenuDefinitionsDropdown()
        {
            var result = _contentManagementService.GetMainMenuDefinitionsDropdown();
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(eAllowedAction.CMS_Administrator, eAllowedAction.Admin_super)]
        public JsonResult GetRolesDropdown()
        {
            var result = _contentManagementService.GetRolesDropdown();
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
