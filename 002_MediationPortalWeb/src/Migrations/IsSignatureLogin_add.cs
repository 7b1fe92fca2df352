/*
 * Adds IsSignatureLogin to dbo.AspNetUsers as a nullable Boolean column, and Down drops the column
 * along with its values.
 */
namespace MediationPortal.Web.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class IsSignatureLogin_add : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AspNetUsers", "IsSignatureLogin", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.AspNetUsers", "IsSignatureLogin");
        }
    }
}
