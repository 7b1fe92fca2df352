/*
 * Renders the generic page view, and from a separate call returns that page's public content as
 * JSON, looked up by a string key.
 */
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Web.Mvc;

namespace MediationPortal.Web.Controllers
{
    public class PageController : BaseController
    {
        private readonly IContentManagementService _contentManagementService;
        public PageController() { }

        public PageController(IContentManagementService contentManagementService)
        {
            _contentManagementService = contentManagementService;
        }

        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// The id string goes to the content service unchanged as the key of the public page.
        /// </summary>
        public JsonResult GetPageData(string id)
        {
            return Json(_contentManagementService.GetPublicPageData(id), JsonRequestBehavior.AllowGet);
        }
    }
}
