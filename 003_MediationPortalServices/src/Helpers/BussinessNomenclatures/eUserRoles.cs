/*
 * Gives fixed Guid values for the five user roles. This class is not declared static, but all its
 * members are static and are read as BussinessNomenclatures.eUserRoles.Administrator and so on.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public class eUserRoles
    {

        public static readonly Guid Administrator = new Guid("770d2943-1b5c-4fb3-ade8-60dbd50611f1");
        public static readonly Guid TrainingOrganization = new Guid("e16698fa-defc-48c9-9155-68935217cd88");
        public static readonly Guid User = new Guid("55efbe20-56c0-4a40-bd5b-29c781401565");
        public static readonly Guid Employee = new Guid("0fa4dc91-eed1-43b1-bfb9-aa506b4adbaf");
        public static readonly Guid EmployeeRegister = new Guid("9bdc369f-e049-4ab8-b0f0-687e98f17125");

    }
}
}
