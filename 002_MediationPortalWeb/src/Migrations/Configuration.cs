/*
 * Migration settings for MembershipProviderDbContext. Automatic migrations are off, so schema
 * changes come only from explicit migration classes, and seeding adds no data.
 */
using System.Data.Entity.Migrations;
using MediationPortal.Web.Models;

namespace MediationPortal.Web.Migrations
{
    internal sealed class Configuration : DbMigrationsConfiguration<MembershipProviderDbContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
            // Entity Framework matches migration history rows by this key, so changing it would
            // make existing migrations look unapplied.
            ContextKey = "CaseManagement.Web.Models.MembershipProviderDbContext";
        }

        protected override void Seed(MembershipProviderDbContext context)
        {
            // do nothing
        }
    }
}
