/*
 * Integer codes for recipient types; ForeignCitizen is an alias holding the same value, 2, as
 * Foreigner.
 */
namespace MediationPortal.Services.Helpers
{
    public static class eRecipientType
    {
        public static readonly int BulgarianCitizen = 1;
        public static readonly int Foreigner = 2;
        public static readonly int ForeignCitizen = Foreigner;
        public static readonly int LegalEntity = 3;
    }
}
