/*
 * One education entry of a mediator, held as three non-nullable GUIDs: degree, field and
 * professional direction.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class MediatorEducation
    {
        public Guid EducationDegreeGUID { get; set; }
        public Guid EducationFieldGUID { get; set; }
        public Guid ProfessionalDirectionGUID { get; set; }
    }
}
