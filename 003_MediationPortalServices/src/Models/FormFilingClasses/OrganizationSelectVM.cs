/*
 * Training organization row for selection lists, holding its GUID, name, EIK and registration
 * number.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class OrganizationSelectVM
    {
        public Guid TrainingOrganizationGUID { get; set; }
        public string Name { get; set; }
        public string EIK { get; set; }
        public string RegistrationNumber { get; set; }
    }
}
