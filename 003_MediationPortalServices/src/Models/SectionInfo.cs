/*
 * Pairs a section's display name with its URL string.
 */
namespace MediationPortal.Services.Models
{
    public class SectionInfo
    {
        public string Name { get; set; }
        public string URL { get; set; }
    }
}
