/*
 * Makes IsSignatureLogin non-nullable with a default of false, and Down returns it to the nullable
 * form that IsSignatureLogin_add created.
 */
namespace MediationPortal.Web.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class IsSignatureLogin_update : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.AspNetUsers", "IsSignatureLogin", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.AspNetUsers", "IsSignatureLogin", c => c.Boolean());
        }
    }
}
