/*
 * Defines three group-name string constants and an optional register index id for a correspondent
 * group.
 */
namespace MediationPortal.Services.Models.Others.Correspondent
{
    public class CorrespondentGroup
    {
        public const string Applicants = "Applicants";
        public const string System = "System";
        public const string Others = "Others";

        public int? RegisterIndexId { get; set; }
    }
}
