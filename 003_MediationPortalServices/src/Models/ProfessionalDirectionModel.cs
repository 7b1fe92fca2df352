/*
 * Describes a professional direction by GUID, name and active flag, and refers to its education
 * field by GUID.
 */
using System;

namespace MediationPortal.Services.Models
{
    public class ProfessionalDirectionModel
    {
        public Guid GUID { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        public Guid EducationFieldGUID { get; set; }
    }
}
