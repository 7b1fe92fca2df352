namespace MediationPortal.Services.Models.Others.Location
{
    /// <summary>
    /// A settlement as the document-management system names it.
    /// </summary>
    public class Settlement
    {
        public string Name { get; set; }
    }
}
