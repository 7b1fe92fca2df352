/*
 * Pairs a name with HTML content; the payment-info page model holds three of these.
 */
namespace MediationPortal.Services.Models
{
    public class PublicService
    {
        public string Name { get; set; }
        public string HTMLContent { get; set; }
    }
}
