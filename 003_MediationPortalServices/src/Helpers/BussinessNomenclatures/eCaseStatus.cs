/*
 * Defines fixed Guid identifiers for case statuses as static readonly fields in a nested class of
 * BussinessNomenclatures.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    /// <summary>
    /// Only these eight statuses are declared. Nothing here restricts which status may follow
    /// which, so no ordering between them is checked at this level.
    /// </summary>
    public static class eCaseStatus
    {
        public static readonly Guid Draft = new Guid("01b65c99-3855-4034-901a-45105dd8ef26");
        public static readonly Guid Registered = new Guid("02a59b56-2ff0-4cf3-bb11-19dab3ae530f");
        public static readonly Guid ChoosingNewMediator = new Guid("03f200af-fef7-436b-a103-593a322da9af");
        public static readonly Guid Initiated = new Guid("04515f5b-f961-4791-9fda-8c86cb100acf");
        public static readonly Guid ProcedureStarted = new Guid("06d962b1-38d4-4c82-8cbf-e7a7336d4961");
        public static readonly Guid TerminationRequested = new Guid("07a3ade3-db11-43f7-b46d-2d99307ec18e");
        public static readonly Guid Terminated = new Guid("0861725c-a615-4da7-b699-dc2e082b9fec");
        public static readonly Guid AgreementReached = new Guid("09bf7f8c-4f1e-4b0f-9832-905811eb6eb4");
    }
}
}
