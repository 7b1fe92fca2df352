/*
 * Flat, all-string export row for one training organization: its name, EIK, court registration,
 * minister order, two phone numbers, email and two addresses.
 */
namespace MediationPortal.Services.Models.ExportModels
{
    public class ExportTrainingOrganization
    {
        public string Name { get; set; }
        public string EIK { get; set; }
        public string CourtRegistration { get; set; }
        public string MinisterOrder { get; set; }
        public string LandlinePhone { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string RegistrationAddress { get; set; }
        public string Address { get; set; }
    }
}
