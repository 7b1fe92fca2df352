    
/*
 * Grants one report definition, by integer ID, to one user, by string UserID, with navigation
 * properties to both.
 */
namespace MediationPortal.RegisterData
{
    public class tbl_ReportToUser
    {
        public int ID { get; set; }

        public string UserID { get; set; }

        public int ReportDefinitionID { get; set; }

        public virtual tbl_ReportDefinition tbl_ReportDefinition { get; set; }

        public virtual AspNetUser AspNetUser { get; set; }
    }
}
