/*
 * Named role linked to users, menu definitions and user actions. The constructor starts each link
 * collection empty, so a new role can take links before it is saved.
 */
namespace MediationPortal.RegisterData
{
    using System.Collections.Generic;
    
    public partial class AspNetRole
    {
        public AspNetRole()
        {
            this.tbl_MenuDefinitionToRole = new HashSet<tbl_MenuDefinitionToRole>();
            this.tbl_UserAction2AspNetRoles = new HashSet<tbl_UserAction2AspNetRoles>();
            this.AspNetUsers = new HashSet<AspNetUser>();
        }
    
        public string Id { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<tbl_MenuDefinitionToRole> tbl_MenuDefinitionToRole { get; set; }
        public virtual ICollection<tbl_UserAction2AspNetRoles> tbl_UserAction2AspNetRoles { get; set; }
        public virtual ICollection<AspNetUser> AspNetUsers { get; set; }
    }
}
