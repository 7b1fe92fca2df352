/*
 * Holds fixed Guid identifiers for the kinds of action that can be taken on a case. They are
 * nested as static members of the partial BussinessNomenclatures class, so every nomenclature
 * group shares one outer name. Each value is parsed from its string once, when the class is first
 * touched, and never changes afterwards.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    /// <summary>
    /// The fields are static readonly rather than const because C# does not allow a Guid constant.
    /// As a result they cannot be used as switch case labels or attribute arguments, and callers
    /// compare them with == or Equals.
    /// </summary>
    public static class eCaseActionType
    {
        public static readonly Guid Save = new Guid("010b84f6-29df-49ea-927f-4e5a095ef481");
        public static readonly Guid Register = new Guid("025af1d7-9675-4725-9f9c-6df7c85081e0");
        public static readonly Guid AgreeToMediate = new Guid("03fc510d-add6-4966-a7a7-8536888b7a7a");
        public static readonly Guid RefuseToMediate = new Guid("04facd84-586a-4e54-a14e-0a0575c643ad");
        public static readonly Guid RequestFurtherClarifications = new Guid("05b78210-5edf-4ac9-9bde-a34e16b7f8d1");
        public static readonly Guid RespondingPartyRegistration = new Guid("06cd04af-9b9b-43a7-8809-dd8ad25d2151");
        public static readonly Guid TaxesAgreed = new Guid("07a4b1d5-80e8-4718-bca2-d65b12a759bf");
        public static readonly Guid ThirdPartyAccessGrant = new Guid("08330b92-65bc-4088-88c0-92d49e6dadd2");
        public static readonly Guid AdditionalMediatorAccessGrant = new Guid("0908374f-9bb1-4fc3-b3ed-24f65c9052df");
        public static readonly Guid SigningPrivacyStatement = new Guid("1002f42e-7fcd-4d49-bf09-d87455c888b1");
        public static readonly Guid SigningAgreementForPocedureOpening = new Guid("1187bb5b-d000-40e0-a314-1d149ed36bc2");
        public static readonly Guid StartingProcedure = new Guid("11977ade-9d94-4550-b512-ff6ceebb474b");
        public static readonly Guid AddComment = new Guid("12ba38d5-6b31-4443-b113-64ca944ebaf2");
        public static readonly Guid StartEvent = new Guid("13b95b18-644f-40c7-9915-a1ae2a54bea8");
        public static readonly Guid EndEvent = new Guid("149c1a33-f5ad-49e7-be1c-38c97df147dc");
        public static readonly Guid RequestForTermination = new Guid("150d1c97-d884-411d-868d-c515c9e3475c");
        public static readonly Guid Termination = new Guid("16b45eff-9655-43c9-bda1-477b0e55de67");
        public static readonly Guid EnteringAgreement = new Guid("17757ed9-0f2b-4413-bdc0-84f6275380d3");
        public static readonly Guid SigningReachedAgreement = new Guid("18c7b499-eb1d-4d10-9262-1f0e323864dc");

        /// <summary>
        /// These two entries follow the same rule as the others: any match on them is by Guid
        /// value, so altering a string here stops matches against the old value.
        /// </summary>
        public static readonly Guid SignInRepresentativeApplicant = new Guid("e715e34d-7783-453c-a83a-3a71e19fbcb5");
        public static readonly Guid SignInRepresentativeRespondingParty = new Guid("b5533b3d-d4da-432e-95ac-7339d4c278eb");
    }
}
}
