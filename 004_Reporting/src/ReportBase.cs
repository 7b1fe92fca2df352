/*
 * The constructor loads a report definition and its ordered filters. GetReportData then runs the
 * named stored procedure on a fresh context and copies every column name and value into plain
 * lists. Filter values are matched to procedure parameters by each filter's parameter name. When a
 * filter row has no linked filter, the procedure's own parameter name is used instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using MediationPortal.RegisterData;

namespace Reporting.Models.Reports
{
    /// <summary>
    /// A report: its definition and filters from the tbl_Report* tables, and its data, which the
    /// stored procedure the definition names returns for the filter values given.
    /// </summary>
    public class ReportBase
    {
        /// <summary>
        /// The keys are the filters' parameter names, and the values reach the procedure as they
        /// are, with no conversion.
        /// </summary>
        private readonly Dictionary<string, object> filters;

        public ReportBase(int reportDefinitionId, Dictionary<string, object> filters)
        {
            this.filters = filters ?? new Dictionary<string, object>();
            using (var db = new MediationPortalEntities())
            {
                // Single throws when the id matches no definition or more than one.
                ReportDefinitionProperties = db.tbl_ReportDefinition.Single(r => r.ReportDefinitionID == reportDefinitionId);
                // Include loads the linked filters now, because the context is disposed before
                // GetReportData reads them.
                ReportFilters = db.tbl_ReportDefinitionToReportFilterId
                    .Include(f => f.tbl_ReportFilters)
                    .Where(f => f.ReportDefinitionID == reportDefinitionId)
                    .OrderBy(f => f.FilterOrderNumber)
                    .ToList();
            }
        }

        public tbl_ReportDefinition ReportDefinitionProperties { get; private set; }
        public List<tbl_ReportDefinitionToReportFilterId> ReportFilters { get; private set; }
        public string PurposeDesc { get; set; }

        public class ReportContentClass
        {
            public List<string> ReportHeaders { get; set; }
            public List<List<object>> ReportRows { get; set; }
        }

        /// <summary>
        /// Runs the stored procedure with one parameter a filter; a filter without a value is
        /// passed as NULL.
        /// </summary>
        public ReportContentClass GetReportData()
        {
            var result = new ReportContentClass { ReportHeaders = new List<string>(), ReportRows = new List<List<object>>() };
            using (var db = new MediationPortalEntities())
            {
                var connection = db.Database.Connection;
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = ReportDefinitionProperties.StoredProcedureName;
                    command.CommandType = CommandType.StoredProcedure;
                    // Rows without a procedure parameter name add no parameter.
                    foreach (var filter in ReportFilters.Where(f => f.StoredProcedureFilterName != null))
                    {
                        object value;
                        var key = filter.tbl_ReportFilters != null ? filter.tbl_ReportFilters.FilterParameterName : filter.StoredProcedureFilterName;
                        // A missing key, a null and an empty string all become NULL. For example,
                        // a filter sent as "" reaches the procedure as NULL, while a non-empty
                        // string passes through unchanged.
                        if (!filters.TryGetValue(key, out value) || value == null || (value as string) == string.Empty)
                        {
                            value = DBNull.Value;
                        }
                        var parameter = command.CreateParameter();
                        parameter.ParameterName = filter.StoredProcedureFilterName;
                        parameter.Value = value;
                        command.Parameters.Add(parameter);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        // The headers come from the first result set's column names; any further
                        // result sets are not read.
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            result.ReportHeaders.Add(reader.GetName(i));
                        }
                        while (reader.Read())
                        {
                            var row = new List<object>();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // DBNull turns into null, which ExcelGenerator writes as an empty
                                // cell.
                                row.Add(reader.IsDBNull(i) ? null : reader.GetValue(i));
                            }
                            result.ReportRows.Add(row);
                        }
                    }
                }
            }
            return result;
        }
    }
}
