/*
 * Loads every report definition as a MetadataReportDefinition that holds the row's id, name and
 * purpose description.
 */
using System.Collections.Generic;
using System.Linq;
using MediationPortal.RegisterData;
using Reporting.Models.MetaData;

namespace Reporting.Repositories
{
    public class ReportDefinitionRepository
    {
        public List<MetadataReportDefinition> GetAllReportDefinitions()
        {
            using (var db = new MediationPortalEntities())
            {
                // ToList runs the query while the context is still open, because the using block
                // disposes the context on return.
                return db.tbl_ReportDefinition
                    .Select(r => new MetadataReportDefinition { ReportDefintionId = r.ReportDefinitionID, ReportName = r.ReportName, PurposeDesc = r.PurposeDesc })
                    .ToList();
            }
        }
    }
}
