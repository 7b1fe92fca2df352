/*
 * Holds a mediator record flattened into strings for open data output. Multi-valued data such as
 * citizenships, languages and organizations each take a single string.
 */
using System;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorOpenDataModel
    {
        public string RegistrationNumber { get; set; }
        public string MinisterOrder { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string Citizenships { get; set; }
        public string CorrespondenceAddress { get; set; }
        public string Languages { get; set; }
        public string Education   { get; set; }
        public string Professions { get; set; }
        public string Specialties { get; set; }
        public string Specializations { get; set; }
        public string Organizations { get; set; }

        /// <summary>
        /// Every field starts as an empty string, so an unfilled field is "" rather than null.
        /// </summary>
        public MediatorOpenDataModel()
        {
            RegistrationNumber = String.Empty;
            MinisterOrder   = String.Empty;
            FirstName = String.Empty;
            LastName = String.Empty;
            Phone = String.Empty;
            MobilePhone = String.Empty;
            Email = String.Empty;
            Citizenships = String.Empty;
            CorrespondenceAddress = String.Empty;
            Languages = String.Empty;
            Education = String.Empty;
            Professions = String.Empty;
            Specialties = String.Empty;
            Specializations = String.Empty;
            Organizations = String.Empty;
        }
    }

    /// <summary>
    /// A single education entry with three text fields, used by MediatorInfoModel.Educations.
    /// </summary>
    public class MediatorInfoEducation
    {
        public string EducationDegree { get; set; }
        public string EducationField { get; set; }
        public string ProfessionalDirection { get; set; }
    }
}
