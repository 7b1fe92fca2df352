/*
 * Serves the site's home, about, contact and error pages, and a JSON endpoint with the home page
 * data taken from the content management service.
 */
using MediationPortal.Services.Services.Interfaces;
using System.Web.Mvc;

namespace MediationPortal.Web.Controllers
{
    public class HomeController : BaseController
    {
        private readonly IInformationService _informationService;
        private readonly IContentManagementService _contentManagementService;
        /// <summary>
        /// With this constructor both services stay null, so GetData works only when the injecting
        /// constructor was used.
        /// </summary>
        public HomeController() { }

        public HomeController(IInformationService informationService, IContentManagementService contentManagementService)
        {
            _informationService = informationService;
            _contentManagementService = contentManagementService;
        }

        public ActionResult Index()
        {
            return View();
        }

        public ActionResult About()
        {
            ViewBag.Message = "Your application description page.";

            return View();
        }

        public ActionResult Contact()
        {
            ViewBag.Message = "Your contact page.";

            return View();
        }

        public ActionResult Error()
        {
            return View();
        }
        
        /// <summary>
        /// Returns the service's home page data as JSON that GET requests may receive, through
        /// BaseController's Json.NET serializer.
        /// </summary>
        public JsonResult GetData()
        {
            return Json(_contentManagementService.GetHomePageData(), JsonRequestBehavior.AllowGet);
        }
    }
}
