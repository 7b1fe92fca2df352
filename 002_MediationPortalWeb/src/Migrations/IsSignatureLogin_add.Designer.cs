namespace MediationPortal.Web.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed partial class IsSignatureLogin_add : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(IsSignatureLogin_add));
        
        string IMigrationMetadata.Id
        {
            get { return "202003231457250_IsSignatureLogin_add"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
