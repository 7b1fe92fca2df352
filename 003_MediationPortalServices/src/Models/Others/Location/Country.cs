namespace MediationPortal.Services.Models.Others.Location
{
    /// <summary>
    /// A country as the document-management system names it.
    /// </summary>
    public class Country
    {
        public string Name { get; set; }
    }
}
