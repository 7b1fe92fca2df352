namespace MediationPortal.Services.Models
{
    /// <summary>
    /// A file handed to the browser: its name, MIME type and bytes.
    /// </summary>
    public class FileVM
    {
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public byte[] Content { get; set; }
    }
}
