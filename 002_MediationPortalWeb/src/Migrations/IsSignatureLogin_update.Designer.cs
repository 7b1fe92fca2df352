namespace MediationPortal.Web.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed partial class IsSignatureLogin_update : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(IsSignatureLogin_update));
        
        string IMigrationMetadata.Id
        {
            get { return "202003231458531_IsSignatureLogin_update"; }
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
