/*
 * Holds a privacy declaration's GUID, previous name and HTML content, plus a timestamp and the id
 * of the user linked to it.
 */
using System;

namespace MediationPortal.Services.Models
{
    public class PrivacyDeclarationVM
    {
        public Guid GUID { get; set; }
        public string PreviousName { get; set; }
        public string PreviousHTMLContent { get; set; }
        public DateTime Timestamp { get; set; }
        public string UserId { get; set; }
    }
}
