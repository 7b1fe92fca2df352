    
/*
 * Names and describes one report type under an integer ReportTypeID.
 */
namespace MediationPortal.RegisterData
{
    public class tbl_ReportType
    {
        public int ReportTypeID { get; set; }

        public string ReportTypeName { get; set; }

        public string ReportTypeDescription { get; set; }
    }
}
