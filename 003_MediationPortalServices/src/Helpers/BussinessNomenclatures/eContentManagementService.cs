/*
 * Defines fixed Guid identifiers in groups separated by blank lines. The groups are register,
 * modify and cancel entries for mediators and again for training organizations, then several
 * declaration and example-agreement entries, two payment-registration entries, and two further
 * payment-related entries. All are static readonly fields, parsed once on first use of the nested
 * class.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eContentManagementService
    {
        /// <summary>
        /// Register, modify and cancel appear as a triple for mediators and again for training
        /// organizations, so code choosing an entry by operation picks the matching field from the
        /// same group.
        /// </summary>
        public static readonly Guid RegisterMediator =                          new Guid("58FAA6FA-E61C-41B4-9A37-389A45FB4B82");
        public static readonly Guid ModifyMediator =                            new Guid("0E9CD16F-C413-4EBA-9C4B-41C33BA3CF7F");
        public static readonly Guid CancelMediator =                            new Guid("3C360425-225C-4ECA-B22D-309692BD6975");

        public static readonly Guid RegisterTrainingOrganization =              new Guid("F85E0F3D-6FE3-4FFD-A4CD-54C062EFD0F3");
        public static readonly Guid ModifyTrainingOrganization =                new Guid("D1C261E3-12C8-40A6-8DFD-C35C70513C6D");
        public static readonly Guid CancelTrainingOrganization =                new Guid("D3F1EE0B-6C8E-4918-886C-E19B8386288E");




        public static readonly Guid Mediation =                                 new Guid("2934F0CC-8EE5-49A7-BBDB-09512B16ADCD");
        public static readonly Guid MediatorPrivacyDeclaration =                new Guid("71B27DB1-C133-4AD2-9B96-D19E6DA34966");
        /// <summary>
        /// The strings mix lower and upper case, which makes no difference because Guid parsing is
        /// case-insensitive.
        /// </summary>
        public static readonly Guid ExampleMediationInitializationAgreement =   new Guid("6533b88d-2224-4c19-a7b8-7369b03412f0");
        public static readonly Guid ExampleMediationClosingAgreement =          new Guid("064D5E18-CF88-4220-8A29-D2FB9F462336");
        public static readonly Guid RepresentativePrivacyDeclaration =          new Guid("c4c9ae99-d8bb-4b2d-86bc-66e4187e03e1");


        public static readonly Guid RegisterMedaitorPayment =                   new Guid("44ADF789-8FCB-4C55-BD08-C833F872791A");

        public static readonly Guid RegisterOrganizationrPayment =              new Guid("3848429D-1AD3-4F7B-BED9-A72701EDE5F8");
        
        public static readonly Guid BankInformation =                           new Guid("FADA9C20-0C2C-4534-AD51-6510A181F504");
        public static readonly Guid PaymentWithCode =                            new Guid("D9FD2272-1ED3-45A3-B0D2-B0C630801A5C");
    }
}
}
