/*
 * Holds one file's raw bytes together with its MIME type and name.
 */
namespace MediationPortal.Services.Models
{
    public class Attachments
    {

        public byte[] Content { get; set; }
        public string Mimetype { get; set; }
        public string Name { get; set; }

    }
}
