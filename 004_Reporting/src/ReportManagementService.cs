/*
 * Answers two report queries, each on its own MediationPortalEntities context: a report's purpose
 * text wrapped in an OperationResult, and the id and value pairs of a dropdown filter. The pairs
 * come from raw SQL over the table and columns that the filter's row names, reached through the
 * link row whose id the caller passes.
 */
using System.Collections.Generic;
using System.Linq;
using MediationPortal.RegisterData;
using MediationPortal.Services.Helpers;
using Reporting.Models;

namespace Reporting.Services
{
    public interface IReportManagementService
    {
        OperationResult<string> GetAddInformationForReport(int reportID);
        List<ReportDropdownModel> GetDropdownFilterValues(int RepDefFilterToRepFilterId);
    }

    public class ReportManagementService : IReportManagementService
    {
        /// <summary>
        /// The report's description of its purpose.
        /// </summary>
        public OperationResult<string> GetAddInformationForReport(int reportID)
        {
            using (var db = new MediationPortalEntities())
            {
                // Find looks the report up by primary key, so an unknown id gives null and
                // therefore the error result.
                var report = db.tbl_ReportDefinition.Find(reportID);
                if (report == null)
                {
                    return OperationResult<string>.Error("Справката не съществува");
                }
                return OperationResult<string>.Success(resultObject: report.PurposeDesc);
            }
        }

        /// <summary>
        /// The choices of a dropdown filter: the id and value columns of the filter's table.
        /// </summary>
        public List<ReportDropdownModel> GetDropdownFilterValues(int RepDefFilterToRepFilterId)
        {
            using (var db = new MediationPortalEntities())
            {
                var link = db.tbl_ReportDefinitionToReportFilterId.Find(RepDefFilterToRepFilterId);
                var filter = db.tbl_ReportFilters.Find(link.ReportFilterID);
                // Both columns are cast to varchar and given the quoted aliases Id and Value, so
                // SqlQuery can fill ReportDropdownModel by name; ORDER BY 2 sorts by the value
                // text.
                var sql = string.Format("SELECT CAST({0} AS varchar) AS \"Id\", CAST({1} AS varchar) AS \"Value\" FROM {2} ORDER BY 2",
                    Quote(filter.IdColumnName), Quote(filter.ValueColumnName), Quote(filter.TableName));
                return db.Database.SqlQuery<ReportDropdownModel>(sql).ToList();
            }
        }

        private static string Quote(string identifier)
        {
            // Wraps the name in double quotes and doubles any quote inside it, so a name taken
            // from the filter row reads as one identifier: my"col becomes "my""col".
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }
    }
}
