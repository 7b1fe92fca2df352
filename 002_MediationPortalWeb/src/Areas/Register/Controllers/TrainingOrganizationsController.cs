/*
 * Serves training-organization register pages plus JSON and file endpoints that forward to the
 * organization service. Search and detail actions return the service result as JSON. Export
 * actions wrap service output as downloadable files with a dated name. The full-details and export
 * actions are marked with AllowedAction values.
 */
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Web.Mvc;
using MediationPortal.Web.Controllers;
using MediationPortal.Services.Models;
using MediationPortal.Web.Helpers.ActionFilters;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Web.Areas.Register.Controllers
{
    /// <summary>
    /// Controller for Training Organizations
    /// </summary>
    public class TrainingOrganizationsController : BaseController
    {
        /// <summary>
        /// Every data and export action forwards to this service.
        /// </summary>
        private readonly ITrainingOrganizationService _organizationService;

        public TrainingOrganizationsController()
        { }

        public TrainingOrganizationsController(ITrainingOrganizationService organizationService)
        {
            this._organizationService = organizationService;
        }

        /// <summary>
        /// Main page for Organizations
        /// </summary>
        public ActionResult Index()
        {
            // Renders the default Index view with no model, and the search results come from
            // SearchTrainingOrganizations.
            return View();
        }

        /// <summary>
        /// Search Organizations db
        /// </summary>
        /// <returns></returns>
        public JsonResult SearchTrainingOrganizations(int page, int perpage, OrganizationFilters filters)
        {
            // Paging and OrganizationFilters matching are done by the service, with page and
            // perpage passed through as bound.
            var result = _organizationService.SearchTrainingOrganizations(page, perpage, filters);
            // AllowGet is needed because MVC's Json refuses GET requests unless told otherwise.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Details()
        {
            // Returns the named view without data, and the details themselves come from
            // GetTrainingOrganizationDetails.
            return View("TrainingOrganizationDetails");
        }


        /// <summary>
        /// View for viewing TrainingOrganization details
        /// </summary>
        [AllowedAction(eAllowedAction.OrganizationsComplete)]
        public ActionResult FullDetails()
        {
            // Marked with the same AllowedAction value as GetOrganizationsFullDetails, which
            // supplies this view's data.
            return View("TrainingOrganizationFullDetails");
        }

        /// <summary>
        /// Search by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public JsonResult GetTrainingOrganizationDetails(Guid id)
        {
            // Basic details call GetOrganizationDetails, and full details call
            // GetOrganizationsFullDetails, both keyed by the organization's Guid.
            var result = _organizationService.GetOrganizationDetails(id);
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Search by id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.OrganizationsComplete)]
        public JsonResult GetOrganizationsFullDetails(Guid id)
        {
            var result = _organizationService.GetOrganizationsFullDetails(id);           
            return Json(result, JsonRequestBehavior.AllowGet);
        }
        
        /// <summary>
        /// Export trainingOrganizations table into csv file
        /// </summary>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsReportsExport)]
        public FileResult ExportTrainingOrganizationsToCSV()
        {
            var fileToReturn = _organizationService.ExportTrainingOrganizationsToCSV();

            // The download name is the prefix, the server's local date as yyyy-MM-dd and the
            // extension, so exports from different days get different names.
            return File(fileToReturn, "text/csv", "Организации-" + DateTime.Now.ToString("yyyy-MM-dd") + ".csv");
        }

        /// <summary>
        /// Export trainingOrganizations table into xml file
        /// </summary>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsReportsExport)]
        public FileResult ExportTrainingOrganizationsToXml()
        {
            var fileToReturn = _organizationService.ExportTrainingOrganizationsToXml();

            return File(fileToReturn, "application/xml", "Организации-" + DateTime.Now.ToString("yyyy-MM-dd") + ".xml");
        }

        /// <summary>
        /// Export trainingOrganizations table into json file
        /// </summary>
        /// <returns></returns>
        [AllowedAction(eAllowedAction.MediatorsReportsExport)]
        public FileResult ExportTrainingOrganizationsToJson()
        {
            var fileToReturn = _organizationService.ExportTrainingOrganizationsToJsonFile();

            // The JSON file is sent as text/plain, unlike the inline JSON returned by
            // ExportTrainingOrganizationsToJsonDATA.
            return File(fileToReturn, "text/plain", "Организации-" + DateTime.Now.ToString("yyyy-MM-dd") + ".json");
        }


        public JsonResult ExportTrainingOrganizationsToJsonDATA()
        {
            // Calls the non-file ExportTrainingOrganizationsToJson and serializes its result into
            // the response rather than sending an attachment.
            var fileToReturn = _organizationService.ExportTrainingOrganizationsToJson();
            return Json(fileToReturn, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns TrainingOrganizations' statuses
        /// </summary>
        /// <returns>json</returns>
        public JsonResult GetOrganizationStatuses()
        {
            // Returns the service's status list as JSON, readable by GET.
            return Json(_organizationService.GetOrganizationStatuses(), JsonRequestBehavior.AllowGet);
        }
    }
}
