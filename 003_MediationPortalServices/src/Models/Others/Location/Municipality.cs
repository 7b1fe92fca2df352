namespace MediationPortal.Services.Models.Others.Location
{
    /// <summary>
    /// A municipality as the document-management system names it.
    /// </summary>
    public class Municipality
    {
        public string Name { get; set; }
    }
}
