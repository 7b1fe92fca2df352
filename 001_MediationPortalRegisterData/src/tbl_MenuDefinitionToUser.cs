    
/*
 * Assigns one menu entry to one user through the string keys DefinitionID and UserId. Id is the
 * link row's own integer identifier.
 */
namespace MediationPortal.RegisterData
{
    public class tbl_MenuDefinitionToUser
    {
        public int Id { get; set; }

        public string DefinitionID { get; set; }

        public string UserId { get; set; }

        public virtual tbl_MenuDefinition tbl_MenuDefinition { get; set; }

        public virtual AspNetUser AspNetUser { get; set; }
    }
}
