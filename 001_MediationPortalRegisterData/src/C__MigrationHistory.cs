/*
 * Migration history row: migration id, context key, a serialized model blob and a product version
 * string.
 */
namespace MediationPortal.RegisterData
{
    public partial class C__MigrationHistory
    {
        public string MigrationId { get; set; }
        public string ContextKey { get; set; }
        public byte[] Model { get; set; }
        public string ProductVersion { get; set; }
    }
}
