/*
 * Defines fixed Guid identifiers for the three event kinds, kept as static readonly fields because
 * a Guid cannot be const.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eCaseEventType
    {
        public static readonly Guid VideoCall = new Guid("DA7D6C25-196E-4CAE-9E18-32527F04C120");
        public static readonly Guid AudioCall = new Guid("0372D77F-4891-49CF-B9D5-6D15002FC233");
        public static readonly Guid Document = new Guid("6AEC0FBC-423D-4A48-A882-FEA8D0F51953");
    }
}
}
