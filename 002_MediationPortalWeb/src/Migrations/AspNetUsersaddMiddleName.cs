/*
 * Adds a nullable string MiddleName column to dbo.AspNetUsers, and Down removes it together with
 * any stored values.
 */
namespace MediationPortal.Web.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AspNetUsersaddMiddleName : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AspNetUsers", "MiddleName", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.AspNetUsers", "MiddleName");
        }
    }
}
