/*
 * Holds fixed Guid values that label user activities. These cover visits to the create and cancel
 * pages for register and modify forms, to the register lists, application lists, reporting and
 * administration pages, and logging in and out. Each field is static readonly and set when the
 * type is first used.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eUserActivity
    {

        /// <summary>
        /// The first six values pair each page with a mediator and an organization variant, so one
        /// kind of visit yields two distinct Guids.
        /// </summary>
        public static readonly Guid VisitCreateRegisterMediator = new Guid("ed7f4f06-fa43-4cca-b9b0-30374891a714");
        public static readonly Guid VisitCreateRegisterOrganization = new Guid("0f947d4d-1c1f-4599-93ec-3cf84d4358e6");
        public static readonly Guid VisitCreateModifyMediator = new Guid("8b2113e8-0350-472b-8c15-134e7fd509fb");
        public static readonly Guid VisitCreateModifyOrganization = new Guid("8a3281fd-9cea-4a3b-846a-3fb91e0c054e");
        public static readonly Guid VisitCanelModifyMediator = new Guid("0d5f409e-fa52-4674-aaf1-3c28a163ec90");
        public static readonly Guid VisitCancelModifyOrganization = new Guid("bdb6dbeb-e513-4385-8750-a063a3abbb11"); 

        public static readonly Guid VisitReporting = new Guid("0179d947-7e48-4477-a87d-dc5b8fa26332");

        public static readonly Guid VisitRegisterMediators = new Guid("24839498-f7aa-4865-9274-fc77ade5360f");
        public static readonly Guid VisitRegisterOrganizations = new Guid("10e5ec23-f3f0-40bb-932f-1bf79a19ff89");

        public static readonly Guid VisitMyApplications = new Guid("29e02ef8-fdc3-48f3-ac0e-44dac63fd591");
        public static readonly Guid VisitAllApplications = new Guid("b8ebfacd-50f9-420e-a2ce-c7de93161f7c");

        public static readonly Guid VisitNomenclaturesAdministration = new Guid("33b1ef94-d33c-44f7-8c2b-ee2cf115f27a");
        public static readonly Guid VisitUsersAdministration = new Guid("d0925654-aae0-4407-a04c-1d64497eca35");

        /// <summary>
        /// LogOut and LogIn are separate values, so the start and end of a session map to different
        /// activities.
        /// </summary>
        public static readonly Guid LogOut = new Guid("0a7c3f21-085c-4454-ae89-611c25c4c433");
        public static readonly Guid LogIn = new Guid("cc1ea28a-85bb-4298-ad05-99c85ec7f588");
    }
}
}
