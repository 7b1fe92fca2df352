using System;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Attachment type offered for upload; Mandatory marks types that must be supplied.
    /// </summary>
    public class AttachedDocumentType
    {
        /// <summary>
        /// Gets or sets the attachment type unique identifier.
        /// </summary>
        /// <value>
        /// The attachment type unique identifier.
        /// </value>
        public Guid AttachedDocumentTypeGUID { get; set; }

        /// <summary>
        /// Gets or sets the name of the attachment type.
        /// </summary>
        /// <value>
        /// The name of the attachment type.
        /// </value>
        public string AttachmentTypeName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="AttachedDocumentType"/> is mandatory.
        /// </summary>
        /// <value>
        ///   <c>true</c> if mandatory; otherwise, <c>false</c>.
        /// </value>
        public bool Mandatory { get; set; }
    }
}
