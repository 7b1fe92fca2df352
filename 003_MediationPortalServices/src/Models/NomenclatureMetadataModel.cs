using System;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// Nomenclature metadata model
    /// </summary>
    public class NomenclatureMetadataModel
    {
        /// <summary>
        /// Gets or sets the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public Guid GUID { get; set; }

        /// <summary>
        /// Gets or sets the name of the table.
        /// </summary>
        /// <value>
        /// The name of the table.
        /// </value>
        public string TableName { get; set; }

        /// <summary>
        /// Gets or sets the title to be displayed.
        /// </summary>
        /// <value>
        /// The title to be displayed.
        /// </value>
        public string TitleToBeDisplayed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has code column.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has code column; otherwise, <c>false</c>.
        /// </value>
        public bool HasCodeColumn { get; set; }
    }
}
