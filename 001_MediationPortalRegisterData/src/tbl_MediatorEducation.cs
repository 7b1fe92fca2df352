/*
 * Records one education entry of a mediator revision as three GUID references: degree, field and
 * professional direction. Each reference is paired with a navigation property to the referenced
 * object.
 */
using System;
    
namespace MediationPortal.RegisterData
{
    public class tbl_MediatorEducation
    {
        public System.Guid GUID { get; set; }

        public System.Guid MediatorRevisionGUID { get; set; }

        public System.Guid EducationDegreeGUID { get; set; }

        public System.Guid EducationFieldGUID { get; set; }

        public System.Guid ProfessionalDirectionGUID { get; set; }

        public virtual nom_EducationDegree nom_EducationDegree { get; set; }

        public virtual nom_EducationField nom_EducationField { get; set; }

        public virtual nom_ProfessionalDirection nom_ProfessionalDirection { get; set; }

        public virtual tbl_MediatorRevision tbl_MediatorRevision { get; set; }
    }
}
