/*
 * Stores a person's full name and EGN for the lists in StateOfPayInfoModel.
 */
using MediationPortal.Services.Models.FormFilingClasses;

namespace MediationPortal.Services.Models.REGIXModels
{
    public class StateOfPayRepresentative
    {
        public string FullName { get; set; }
        public string EGN { get; set; }
    }
}
