/*
 * Adds nullable string columns EGN and EIK to dbo.AspNetUsers, and Down drops them in reverse
 * order, returning the table to its earlier shape.
 */
namespace MediationPortal.Web.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddFields : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.AspNetUsers", "EGN", c => c.String());
            AddColumn("dbo.AspNetUsers", "EIK", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.AspNetUsers", "EIK");
            DropColumn("dbo.AspNetUsers", "EGN");
        }
    }
}
