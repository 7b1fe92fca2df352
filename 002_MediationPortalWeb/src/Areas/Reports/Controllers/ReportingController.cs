/*
 * Serves report pages and report data for signed-in users, and exports a report to an Excel file.
 * Each report is built as a ReportBase from a report definition id and a name-to-value filter map.
 * Both the filter action and the export decode a JSON array of ReportParams into that map and read
 * rows through GetReportData. GetReportBase also copies filter defaults into ViewData and attaches
 * the definition's purpose text. Dropdown values and extra report information come from
 * ReportManagementService, and their failures are returned as OperationResult JSON rather than
 * thrown.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Web.Controllers;
using MediationPortal.Web.Helpers.ActionFilters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Reporting.Helpers;
using Reporting.Models;
using Reporting.Models.MetaData;
using Reporting.Models.Reports;
using Reporting.Repositories;
using Reporting.Services;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Objects;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace MediationPortal.Web.Areas.Reports.Controllers
{
    [Authorize]
    public class ReportingController : BaseController
    {
        /// <summary>
        /// Created by the parameterless constructor rather than injected, so every action uses its
        /// own ReportManagementService instance.
        /// </summary>
        private readonly IReportManagementService _reportManagemService;

        public ReportingController()
        {
            _reportManagemService = new ReportManagementService();
        }

        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
            Services.Helpers.eAllowedAction.ViewReport)]
        public ActionResult Index(int? id, int? parent)
        {
            // True only when a parent value is present in the request; the view receives this as a
            // flag.
            ViewBag.IsCategorySelected = false;
            if (parent != null)
                ViewBag.IsCategorySelected = true;
            // An id must be supplied: reading Value on a null id throws InvalidOperationException
            // before any report is built.
            ReportBase model = GetReportBase(id.Value,null);
            ViewData["Title"] = model.ReportDefinitionProperties.ReportName;
            ViewBag.Title = model.ReportDefinitionProperties.ReportName;
            return View(model);
        }

        #region BG_OPEN_DATA

        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
           Services.Helpers.eAllowedAction.ViewReport)]
        public ActionResult OpenData(int? id, int? parent)
        {
            return View("OpenData");
        }
                
        #endregion

        [HttpGet]
        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
            Services.Helpers.eAllowedAction.ViewReport)]
        public JsonResult Filter(int? ReportDefinitionID, string FiltersData)
        {
            var jss = new System.Web.Script.Serialization.JavaScriptSerializer();
            // Expects a JSON array of objects with FilterParameterName and FilterValue, read with
            // JavaScriptSerializer, unlike the export, which uses Json.NET.
            ReportParams[] reportParams = jss.Deserialize<ReportParams[]>(FiltersData);

            Dictionary<string, object> filters = new Dictionary<string, object>();

            foreach (ReportParams filter in reportParams)
            {
                // Dictionary.Add throws ArgumentException when two entries share a parameter name,
                // so each filter name must appear once.
                filters.Add(filter.FilterParameterName, filter.FilterValue);
            }

            // The report is rebuilt from scratch on every filter call, and only its content
            // (headers and rows) is returned, as JSON that GET requests may receive.
            ReportBase.ReportContentClass reportData = GetReportBase(ReportDefinitionID.Value,  filters).GetReportData();

            return Json(reportData, JsonRequestBehavior.AllowGet);
        }

        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
            Services.Helpers.eAllowedAction.ViewReport)]
        private ReportBase GetReportBase(int currentPageReportDefinitionId, Dictionary<string, object> filters)
        {
            ReportBase returned = new ReportBase(currentPageReportDefinitionId,filters);

            // For each filter with a stored-procedure name not already in ViewData, stores its
            // default value unless that value is empty or the literal "Has Default Value" marker.
            // An existing ViewData entry is never overwritten.
            foreach (var item in returned.ReportFilters)
            {
                if (item.StoredProcedureFilterName != null && ViewData[item.StoredProcedureFilterName] == null)
                {
                    if (!string.IsNullOrEmpty(item.DefaultFilterValue) && item.DefaultFilterValue != "Has Default Value")
                        ViewData[item.StoredProcedureFilterName] = item.DefaultFilterValue;
                }
            }

            // Loads every report definition and picks the first whose id matches; when none
            // matches, PurposeDesc keeps whatever ReportBase set.
            MetadataReportDefinition reportDefinition = (from r in new ReportDefinitionRepository().GetAllReportDefinitions()
                                                         where r.ReportDefintionId == currentPageReportDefinitionId
                                                         select r).FirstOrDefault();

            if (reportDefinition != null)
            {
                // A definition with a null description gets a fixed fallback sentence, so the view
                // always has text to show.
                returned.PurposeDesc = (reportDefinition.PurposeDesc == null) ? "There is no description for this report." : reportDefinition.PurposeDesc;
            }

            return returned;
        }

        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
            Services.Helpers.eAllowedAction.ViewReport)]
        public JsonResult GetAddInformationForReport(int reportID)
        {
            try
            {
                var additionalInfo = _reportManagemService.GetAddInformationForReport(reportID);
                return Json(additionalInfo, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // The exception is wrapped in an OperationResult and serialized like a normal
                // reply, so the client must check the result type instead of the HTTP status.
                return Json(OperationResult<ReportDropdownModel>.Exception(ex), JsonRequestBehavior.AllowGet);
            }
        }

        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
            Services.Helpers.eAllowedAction.ViewReport)]
        public FileResult ExportReportToExcel(int? ReportDefinitionID, string FiltersData)
        {

            try {

                // Json.NET with an IsoDateTimeConverter in yyyy-MM-dd format, so date-valued
                // filters sent as date-only strings are parsed into dates.
                ReportParams[] reportParams = JsonConvert.DeserializeObject<ReportParams[]>(FiltersData, new JsonConverter[] { new IsoDateTimeConverter { DateTimeFormat = "yyyy-MM-dd" } });

                Dictionary<string, object> filters = new Dictionary<string, object>();

                foreach (ReportParams filter in reportParams)
                {
                    filters.Add(filter.FilterParameterName, filter.FilterValue);
                }

                ReportBase currentReport = GetReportBase(ReportDefinitionID.Value, filters );

                ReportBase.ReportContentClass reportData = currentReport.GetReportData();

                // Headers and rows from the same content object that the JSON filter returns are
                // written to an .xls workbook in memory.
                byte[] b = ExcelGenerator.ExportReportToExcelNPOI(reportData.ReportHeaders, reportData.ReportRows);

                // The download name joins a fixed prefix, the report name and today's date as
                // dd.MM.yyyy, separated by hyphens, with an .xls extension.
                return File(b, "application/vnd.ms-excel", string.Format("справка-{0}-{1}.xls", currentReport.ReportDefinitionProperties.ReportName, DateTime.Now.ToString("dd.MM.yyyy")));

            }
            catch (OutOfMemoryException) {
                return null;
            }
            catch (Exception ex) {
                throw ex;
            }
        }

        [AllowedAction(Services.Helpers.eAllowedAction.CreateReport,
           Services.Helpers.eAllowedAction.ViewReport)]
        public JsonResult GetDropdownFilterValues(int RepDefFilterToRepFilterId)
        {
            try
            {
                // The id names a link between a report definition's filter and a report filter;
                // the service returns that filter's dropdown options.
                List<ReportDropdownModel> returned = _reportManagemService.GetDropdownFilterValues(RepDefFilterToRepFilterId);
                return Json(returned, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(OperationResult<KeyValuePair<Guid, string>>.Exception(ex), JsonRequestBehavior.AllowGet);
            }
        }
    }
}
