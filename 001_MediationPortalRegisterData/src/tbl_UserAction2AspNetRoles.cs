/*
 * Grants one user action to one role. UserActionGUID is a Guid, but AspNetRolesGUID is held as a
 * string.
 */
using System;

namespace MediationPortal.RegisterData
{
    public class tbl_UserAction2AspNetRoles
    {
        public System.Guid GUID { get; set; }

        public System.Guid UserActionGUID { get; set; }

        public string AspNetRolesGUID { get; set; }

        public virtual tbl_UserAction tbl_UserAction { get; set; }

        public virtual AspNetRole AspNetRole { get; set; }
    }
}
