/*
 * Renders the public information views and returns paged item lists and single items as JSON,
 * looked up by section name and item URL.
 */
using MediationPortal.Services.Services.Interfaces;
using System.Web.Mvc;

namespace MediationPortal.Web.Controllers
{
    /// <summary>
    /// Derives from Controller rather than BaseController, so its Json replies use the framework
    /// JsonResult and not the Json.NET one.
    /// </summary>
    public class PublicInformationController : Controller
    {
        private readonly IInformationService _informationService;
        public PublicInformationController() { }

        public PublicInformationController(IInformationService informationService)
        {
            _informationService = informationService;
        }

        public ActionResult Index()
        {
            return View("AllSectionInformations");
        }

        public ActionResult Info()
        {
            return View("SectionInformation");
        }

        public JsonResult getInfosBySection(string section, int page)
        {
            // The page size is fixed at 10; the page number is passed through as given, and the
            // service interprets it.
            return Json(_informationService.GetPublicInfosBySection(section, page, 10), JsonRequestBehavior.AllowGet);
        }

        public JsonResult getInformationContent(string section, string info)
        {
            return Json(_informationService.GetPublicInfoContentBySectionAndUrl(section, info), JsonRequestBehavior.AllowGet);
        }
    }
}
