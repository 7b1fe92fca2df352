using MediationPortal.Services.Services.Interfaces;
using System;
using System.Web.Mvc;
using MediationPortal.Web.Controllers;
using MediationPortal.Services.Models;
using MediationPortal.Services.Models.MediatorModels;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Web.Areas.Register.Controllers
{
    /// <summary>
    /// Controller for Mediators
    /// </summary>
    public class MediatorsController : BaseController
    {
        private readonly IMediatorsService _mediatorsService;

        /// <summary>
        /// This constructor leaves _mediatorsService unset, so every action except the plain view
        /// actions needs the service constructor.
        /// </summary>
        public MediatorsController()
        { }

        public MediatorsController(IMediatorsService service)
        {
            this._mediatorsService = service;
        }

        /// <summary>
        /// Main page for Mediators
        /// </summary>
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// Search mediators db
        /// </summary>
        /// <returns></returns>
        public JsonResult SearchMediators(int page, int perpage, MediatorFilters filters)
        {
            // Page and perpage go to the service as given. No range check is done here.
            var result = _mediatorsService.SearchMediators(page, perpage, filters);
            // AllowGet is required because MVC refuses to return JSON to GET requests by default.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike FullDetails, this view has no AllowedAction check.
        /// </summary>
        public ActionResult Details()
        {
            return View("MediatorDetails");
        }

        /// <summary>
        /// View for viewing Mediator details
        /// </summary>
        [AllowedAction(eAllowedAction.MediatorsComplete)]
        public ActionResult FullDetails()
        {
            return View("MediatorFullDetails");
        }

        /// <summary>
        /// Search by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public JsonResult GetMediatorDetails(Guid id)
        {
            // Unlike GetMediatorFullDetails, this lookup has no AllowedAction check.
            var result = _mediatorsService.GetMediatorViewDetails(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Search by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsComplete)]
        public JsonResult GetMediatorFullDetails(Guid id)
        {
            var result = _mediatorsService.GetMediatorFullDetails(id);           
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Export Mediators table into csv file
        /// </summary>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsReportsExport)]
        public FileResult ExportMediatorsToCSV()
        {
            var fileToReturn = _mediatorsService.ExportMediatorsToCSV();

            // The file name carries the server's local date in yyyy-MM-dd form, so exports made on
            // the same day share a name.
            return File(fileToReturn, "text/csv", "Медиатори-" + DateTime.Now.ToString("yyyy-MM-dd") + ".csv");
        }

        /// <summary>
        /// Export Mediators table into xml file
        /// </summary>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsReportsExport)]
        public FileResult ExportMediatorsToXml()
        {
            var fileToReturn = _mediatorsService.ExportMediatorsToXml();

            return File(fileToReturn, "application/xml", "Медиатори-" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml");
        }

        /// <summary>
        /// Export Mediators table into json file
        /// </summary>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsReportsExport)]
        public FileResult ExportMediatorsToJson()
        {
            var fileToReturn = _mediatorsService.ExportMediatorsToJsonFile();

            // The JSON download is sent as text/plain rather than a JSON content type.
            return File(fileToReturn, "text/plain", "Медиатори-" + DateTime.Now.ToString("yyyy-MM-dd") + ".json");
        }


        /// <summary>
        /// This returns the JSON export inline and, unlike the file exports, has no AllowedAction
        /// check.
        /// </summary>
        public JsonResult ExportMediatorsToJsonDATA()
        {
            var fileToReturn = _mediatorsService.ExportMediatorsToJson();
            return Json(fileToReturn, JsonRequestBehavior.AllowGet);
        }        

        /// <summary>
        /// Returns OrganizationType and Organization list for mediators 
        /// </summary>
        /// <returns>json</returns>
        public JsonResult GetOrganizations()
        {
            return Json(_mediatorsService.GetOrganizations(), JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Returns Mediators' statuses
        /// </summary>
        /// <returns>json</returns>
        public JsonResult GetMediatorStatuses()
        {
            return Json(_mediatorsService.GetMediatorStatuses(), JsonRequestBehavior.AllowGet);
        }

    }
}
