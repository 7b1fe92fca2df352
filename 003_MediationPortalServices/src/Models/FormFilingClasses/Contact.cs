/*
 * Phone numbers, email and fax, all as optional strings, shared by the mediator and organization
 * forms.
 */
namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class Contact
    {
        public string LandlinePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string Fax { get; set; }
    }
}
