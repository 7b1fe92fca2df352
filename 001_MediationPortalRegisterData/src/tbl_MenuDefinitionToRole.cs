    
/*
 * Grants one menu entry to one role through the string keys DefinitionID and RoleId, with an
 * integer Id for the link row itself.
 */
namespace MediationPortal.RegisterData
{
    public class tbl_MenuDefinitionToRole
    {
        public int Id { get; set; }

        public string DefinitionID { get; set; }

        public string RoleId { get; set; }

        public virtual tbl_MenuDefinition tbl_MenuDefinition { get; set; }

        public virtual AspNetRole AspNetRole { get; set; }
    }
}
