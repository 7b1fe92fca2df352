/*
 * Pairs a registration type with a registration number, both as public fields.
 */
using MediationPortal.Services.Models.Enums;

namespace MediationPortal.Services.Models
{
    public class RegistrationDTO
    {
        public DocRegistrationType Docregistrationtype;

        public string Registrationnumber;

    }
}
