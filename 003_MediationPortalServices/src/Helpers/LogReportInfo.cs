/*
 * Pairs one audit row with the name of its entity's first key property.
 * MediationPortalEntitiesLoggable.SaveChanges collects these before it writes the rows.
 */
using MediationPortal.RegisterData;

namespace MediationPortal.Services.Helpers
{
    public class LogReportInfo
    {
        public string PrimaryKeyName { get; set; }
        public log_DBContextLog Report { get; set; }

        public LogReportInfo()
        {

        }

        public LogReportInfo(string primaryKeyName, log_DBContextLog report)
        {
            PrimaryKeyName = primaryKeyName;
            Report = report;
        }
    }
}
