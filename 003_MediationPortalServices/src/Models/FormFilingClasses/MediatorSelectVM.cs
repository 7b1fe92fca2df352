/*
 * Mediator row for selection lists, holding its GUID, three name parts, EGN and registration
 * number.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class MediatorSelectVM
    {
        public Guid MediatorGUID { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string EGN { get; set; }
        public string RegistrationNumber { get; set; }
    }
}
