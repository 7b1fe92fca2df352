/*
 * Names one user action by GUID and holds the role-link rows for it. The set starts empty, so
 * links can be added at once.
 */
using System;
using System.Collections.Generic;

namespace MediationPortal.RegisterData
{

    public class tbl_UserAction
    {
        public tbl_UserAction()
        {
            this.tbl_UserAction2AspNetRoles = new HashSet<tbl_UserAction2AspNetRoles>();
        }
    
        public System.Guid GUID { get; set; }

        public string Name { get; set; }

        public virtual ICollection<tbl_UserAction2AspNetRoles> tbl_UserAction2AspNetRoles { get; set; }
    }
}
