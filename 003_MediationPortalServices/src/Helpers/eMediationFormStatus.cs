/*
 * Fixed GUID values for mediation form statuses, with one static readonly field for each status
 * from Draft through AgreementReached.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static class eMediationFormStatus
    {
        /// <summary>
        /// Guid equality compares the 128-bit value, so these upper-case hex literals equal the
        /// same GUIDs written in lower case.
        /// </summary>
        public static readonly Guid Draft = new Guid("01B65C99-3855-4034-901A-45105DD8EF26");
        public static readonly Guid Registered = new Guid("02A59B56-2FF0-4CF3-BB11-19DAB3AE530F");
        public static readonly Guid ChoosingNewMediator = new Guid("03F200AF-FEF7-436B-A103-593A322DA9AF");
        public static readonly Guid Initiated = new Guid("04515F5B-F961-4791-9FDA-8C86CB100ACF");
        public static readonly Guid FurtherClarificationRequested = new Guid("05FAD5DE-5757-4347-95AB-700D99CD55FE");
        public static readonly Guid ProcedureStarted = new Guid("06D962B1-38D4-4C82-8CBF-E7A7336D4961");
        public static readonly Guid TerminationRequested = new Guid("07A3ADE3-DB11-43F7-B46D-2D99307EC18E");
        public static readonly Guid Terminated = new Guid("0861725C-A615-4DA7-B699-DC2E082B9FEC");
        public static readonly Guid AgreementReached = new Guid("09BF7F8C-4F1E-4B0F-9832-905811EB6EB4");
    }
}
