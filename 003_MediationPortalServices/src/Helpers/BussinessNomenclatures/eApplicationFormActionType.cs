/*
 * Holds fixed Guid values for the actions that can be taken on an application form, nested in the
 * partial BussinessNomenclatures class so callers write
 * BussinessNomenclatures.eApplicationFormActionType.Save. The fields are static readonly rather
 * than const, so they are set when the type is first used. They cannot appear in switch case
 * labels or attribute arguments, and checks must use Guid equality.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eApplicationFormActionType
    {
        /// <summary>
        /// Some names also exist in eApplicationFormStatus, such as PendingPayment and
        /// CancelledProcedure, but carry different values there, so an action never equals the
        /// status of the same name.
        /// </summary>
        public static readonly Guid Save = new Guid("0175c6d5-8464-4fc1-b759-f9ca0cdf2259");
        public static readonly Guid PendingPayment = new Guid("e5573b2d-7f60-4e48-8fa6-0d8c4b7b17df");
        public static readonly Guid Register = new Guid("02fa5fd7-1f21-4909-8f2f-7a0a28e74d96");
        public static readonly Guid RequestCorrectingForm = new Guid("03b69788-1773-4fa4-b316-6628ec1ed0be");
        public static readonly Guid CreateCorrectingForm = new Guid("04802c7c-4ca8-4293-8238-fbd50e528daa");
        public static readonly Guid EmployeeApproval = new Guid("05db02e4-5c75-40b5-8b20-b175cfe24011");
        public static readonly Guid MinisterApproval = new Guid("0651932f-2c95-4263-b77e-e5a4e3724ca6");
        public static readonly Guid MinisterRejection = new Guid("07b95cfd-c07a-4fd0-b48d-fb9233fdd990");
        public static readonly Guid Execution = new Guid("08b3464d-1453-4380-b3ba-dc1f2a73ac7a");
        public static readonly Guid EmployeeApprovalWithModification = new Guid("265636ef-2ed1-4851-8e94-22a6c9733187");
        public static readonly Guid RequestCorrectingFormWithModification = new Guid("c285138f-9431-4031-bd27-cfb4fce92995");

        //Remove Mediator
        public static readonly Guid Remove = new Guid("2D61C881-4E7C-4359-B5EA-4DC478444531");
        public static readonly Guid EmployeeApprovalRemove = new Guid("44c30b6e-3c33-4285-83eb-10b7ecf4876b");
        public static readonly Guid MinisterApprovalRemove = new Guid("4F65ED2A-5F8D-4D1D-9551-127C30C0DD02");
        public static readonly Guid ExecuteRemoving = new Guid("0adf6737-69f9-496c-8773-33d04889744a");

        //Certificate letter
        public static readonly Guid SentCertificate = new Guid("0B3EAD68-BFBD-4836-B4E4-CC8DF962882C");
        public static readonly Guid HandedCertificate = new Guid("1D75F3DD-2A2C-4987-84CD-71DFE11A409C");

        //CancelProcedure
        public static readonly Guid CancelledProcedure = new Guid("E48689C3-38B7-4A94-8CE0-F7ACE44FAA0E");

    }
}
}
