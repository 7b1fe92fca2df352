using System;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Attached document info class
    /// </summary>
    public class AttachedDocumentInfo
    {
        /// <summary>
        /// Gets or sets the guid.
        /// </summary>
        /// <value>
        /// The guid.
        /// </value>
        public Guid GUID { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the size of the file.
        /// </summary>
        /// <value>
        /// The size of the file.
        /// </value>
        public double FileSize { get; set; } = 0;

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        /// <value>
        /// The type of the content.
        /// </value>
        public string ContentMimeType { get; set; }

        /// <summary>
        /// Gets or sets the date created.
        /// </summary>
        /// <value>
        /// The date created.
        /// </value>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the attachment type unique identifier.
        /// </summary>
        /// <value>
        /// The attachment type unique identifier.
        /// </value>
        public Guid? AttachedDocumentTypeGUID { get; set; }

        /// <summary>
        /// Gets or sets the attached identifier.
        /// </summary>
        /// <value>
        /// The attached identifier.
        /// </value>
        public string AttachedByUserId { get; set; }

        /// <summary>
        /// Gets or sets the name of the attached.
        /// </summary>
        /// <value>
        /// The name of the attached.
        /// </value>
        public string UserName { get; set; }
    }
}
