/*
 * Carries one information article with its section and the keys of its attached files. The
 * constructor starts Files as an empty list, so callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace MediationPortal.Services.Models.ContentManagement
{
    public class InformationModel
    {
        public Guid GUID { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public DateTime? DateCreated { get; set; }
        public string Author { get; set; }
        public string HTMLContent { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public Guid SectionGUID { get; set; }
        public string SectionName { get; set; }
        /// <summary>
        /// Holds only the Guid keys of the files, not their content.
        /// </summary>
        public List<Guid> Files { get; set; }

        public InformationModel()
        {
            Files = new List<Guid>();
        }
    }
}
