/*
 * Gives fixed Guid values for the three states a mediator record can hold, Listed, WrittenOff and
 * Removed, compared by Guid equality.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eMediatorStatus
    {
        public static readonly Guid Listed = new Guid("28dcc564-7fdb-47c5-95fa-fd0e692e462f");
        public static readonly Guid WrittenOff = new Guid("3e422180-f504-4e2a-86ae-dee80fde64db");
        public static readonly Guid Removed = new Guid("0a7e9a44-ad67-435d-a766-e33ebc958f48");
    }
}
}
