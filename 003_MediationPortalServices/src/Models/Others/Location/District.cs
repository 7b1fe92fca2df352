namespace MediationPortal.Services.Models.Others.Location
{
    /// <summary>
    /// A district as the document-management system names it.
    /// </summary>
    public class District
    {
        public string Name { get; set; }
    }
}
