/*
 * Holds a mediator's education degree, field and professional direction as three plain strings.
 */
using System;
using System.Web;

namespace MediationPortal.Services.Models
{
    public class MediatorEducationVM
    {
        public string EducationDegree { get; set; }
        public string EducationField { get; set; }
        public String ProfessionalDirection { get; set; }
    }
}
