/*
 * Names the six kinds of application form as fixed Guid values: register, modify and remove, once
 * for mediators and once for organizations.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eApplicationFormType
    {
        public static readonly Guid RegisterMediatorForm = new Guid("99451b5a-7fa6-4410-8ced-4502806b27f3");
        public static readonly Guid ModifyMediatorForm = new Guid("826abbe0-173e-4b04-942e-4f5ae2fa1a8b");
        public static readonly Guid RemoveMediatorForm = new Guid("f885944c-59d2-488e-9fcf-0bf9b5a00343");

        /// <summary>
        /// The organization forms mirror the three mediator forms above, each with its own Guid, so
        /// one value tells both the form's kind and its subject.
        /// </summary>
        public static readonly Guid RegisterOrganizationForm = new Guid("123c520a-e6f5-43bf-9bec-e617b9e68313");
        public static readonly Guid ModifyOrganizationForm = new Guid("34fe56bb-8b7a-4d0d-acfb-dd868e9c0c31");
        public static readonly Guid RemoveOrganizationForm = new Guid("f9cf2d7f-fac2-493e-bd52-5ed37b581934");
    }
}
}
