/*
 * Flat export row for one mediator in which every member is a string.
 */
namespace MediationPortal.Services.Models.ExportModels
{
    public class ExportMediator
    {
        public string RegistrationNumber { get; set; }
        public string RegistrationDate { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Citizenships, languages, professions, specializations, qualifications and memberships
        /// are single strings here, while the filing forms hold them as lists. They must be joined
        /// before these fields are filled.
        /// </summary>
        public string Citizenships { get; set; }
        public string MinisterOrder { get; set; }
        public string LandlinePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string ForeignLanguages { get; set; }
        public string Professions { get; set; }

        public string TrainingOrganization { get; set; }
        public string Specializations { get; set; }
        public string AdditionalQualifications { get; set; }

        public string OrganizationMemberships { get; set; }
    }
}
