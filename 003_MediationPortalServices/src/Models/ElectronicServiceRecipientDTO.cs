namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Who receives the service; ServiceRecipientTypeId is one of the eRecipientType codes.
    /// </summary>
    public class ElectronicServiceRecipientDTO
    {
        public int ServiceRecipientTypeId { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string CitizenUin { get; set; }

        public string LegalEntityName { get; set; }

        public string LegalEntityIdentifier { get; set; }
    }
}
