/*
 * Lists fixed Guid values for the states an application form can hold, three of them grouped under
 * removing a mediator, nested in BussinessNomenclatures beside the matching action values.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eApplicationFormStatus
    {
        /// <summary>
        /// Each field is static readonly and set on first use of the type, so code that checks a
        /// form's state compares against these fields with Guid equality rather than with switch
        /// case labels.
        /// </summary>
        public static readonly Guid Draft = new Guid("014cbe0a-64fb-4d89-be04-891d4e3006dd");
        public static readonly Guid PendingPayment = new Guid("fc4584af-0a3e-4a56-bc1c-9ef4feccd996");
        public static readonly Guid Registered = new Guid("02e4a6a7-e86d-4e6c-8587-cd0c2b300546");
        public static readonly Guid ApprovedByEmployee = new Guid("03e290b6-ddb6-4ab1-8100-51bb0b89e16e");
        public static readonly Guid ForCorrection = new Guid("04467602-4070-4808-be68-a3b7adb01aaa");
        public static readonly Guid Corrected = new Guid("0598aeae-7191-4989-bfa8-1eeffb97bca1");
        public static readonly Guid ApprovedByMinister = new Guid("06f56ad7-4fb6-4a25-bed7-781872e1348d");
        public static readonly Guid RejectedByMinister = new Guid("07e2a493-ddc6-49f4-bee8-ef000838b9f1");
        public static readonly Guid Executed = new Guid("08f56ad7-4fb6-4a25-bed7-781872e1348d");
        public static readonly Guid CancelledProcedure = new Guid("27F0FC3C-76CA-444E-ACCD-FCD5448DDCCC");

        //Remove Mediator
        public static readonly Guid RemovingMediator = new Guid("eebddb3b-5bd8-4e3e-9376-513b0aaf08c5");
        public static readonly Guid RemovingApprovedByEmployee = new Guid("b587095f-5cb1-467d-99fb-552ac7b68cb1");
        public static readonly Guid RemovingApprovedByMinister = new Guid("ab0b39d6-3de1-4e8b-a1e6-379dfe2c3f97");
    }
}
}
