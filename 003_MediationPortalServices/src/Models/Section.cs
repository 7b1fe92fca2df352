using System;

namespace MediationPortal.Services.Models
{
    /// <summary>
    /// A section of public information, with its menu URL.
    /// </summary>
    public class Section : SectionInfo
    {
        public Guid GUID { get; set; }
        public bool IsActive { get; set; }
    }
}
