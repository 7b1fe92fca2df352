/*
 * Defines fixed Guid identifiers for document templates, each named as a document kind, an
 * underscore, then the operation and subject. Detailed notes and minister orders each come in
 * register, modify and cancel forms, certificates exist only for registration, and applications
 * have one entry per subject. The set of eight appears once for mediators and once for
 * organizations, giving sixteen static readonly fields.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eDocumentTemplates
    {
        public static readonly Guid DetailedNote_RegisterMediator = new Guid("43D979F9-2340-4469-A3DA-7DC125E22EB4");
        public static readonly Guid DetailedNote_ModifyMediator = new Guid("85B91973-19DE-4182-8E58-59EA1A2D3D86");
        public static readonly Guid DetailedNote_CancelMediator = new Guid("49C5604A-8E8B-4B9F-AA28-BC171A5AE5FB");
        public static readonly Guid MinisterOrder_RegisterMediator = new Guid("041DEE66-DA16-45B9-BB12-AF71701DB124");
        public static readonly Guid MinisterOrder_ModifyMediator = new Guid("492875C6-E631-46CD-8883-0515496A1B84");
        public static readonly Guid MinisterOrder_CancelMediator = new Guid("1E46B4DF-1B05-449C-879B-EBCF134C6B64");
        public static readonly Guid Certificate_RegisterMediator = new Guid("8AAA6AAF-DCF3-46D4-8ABB-7A96A4E923B8");
        public static readonly Guid Application_Mediator = new Guid("E036D748-6608-49ED-8F32-63535153A00F");
        /// <summary>
        /// The organization entries mirror the mediator block above in the same order and naming,
        /// with Organization in place of Mediator as the suffix.
        /// </summary>
        public static readonly Guid DetailedNote_RegisterOrganization = new Guid("0D0D83D1-BA64-49D4-B761-DAAB2CF04A16");
        public static readonly Guid DetailedNote_ModifyOrganization = new Guid("3AC13DF4-D475-4E38-9C49-403AB02A84E2");
        public static readonly Guid DetailedNote_CancelOrganization = new Guid("DE4CF505-8DF5-4B38-B074-C0E2D02792E3");
        public static readonly Guid MinisterOrder_RegisterOrganization = new Guid("DC1B8406-9268-4611-85E6-072363A54A54");
        public static readonly Guid MinisterOrder_ModifyOrganization = new Guid("BFCCA284-2D12-43EA-831E-B339B006CCAE");
        public static readonly Guid MinisterOrder_CancelOrganization = new Guid("1EBCD757-A12F-46D6-9BEA-82DC084842A0");
        public static readonly Guid Certificate_RegisterOrganization = new Guid("8234DB34-DE59-4947-A51F-71B4C813CF88");
        public static readonly Guid Application_Organization = new Guid("2BCBDD93-0F72-439C-800E-480E0F6A210C");
    }
}
}
