using System;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Links an attached document to its type; both identifiers are nullable until assigned.
    /// </summary>
    public class AttachedDocument
    {
        /// <summary>
        /// Gets or sets the unique identifier of the attached document
        /// </summary>
        /// <value>
        /// The unique identifier of the attached document.
        /// </value>
        public Guid? GUID { get; set; }

        /// <summary>
        /// Gets or sets the attachment type unique identifier.
        /// </summary>
        /// <value>
        /// The attachment type unique identifier.
        /// </value>
        public Guid? AttachedDocumentTypeGUID { get; set; }

        /// <summary>
        /// Gets or sets the name of the attachment type.
        /// </summary>
        /// <value>
        /// The name of the attachment type.
        /// </value>
        public string AttachmentTypeName { get; set; }
    }
}
