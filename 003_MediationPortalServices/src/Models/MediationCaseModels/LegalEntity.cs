using MediationPortal.Services.Models.FormFilingClasses;
using System.ComponentModel.DataAnnotations;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// Class used from legal entities
    /// </summary>
    public class LegalEntity
    {
        /// <summary>
        /// Legal Entity Name
        /// </summary>
        public string EntityName { get; set; }
        /// <summary>
        /// Legal entity unique identification number
        /// </summary>
        public string EntityEIK { get; set; }
        /// <summary>
        /// Entity court registration number
        /// </summary>
        public string EntityCourtRegistration { get; set; }
        /// <summary>
        /// Entity address
        /// </summary>
        public FullAddress EntityAddress { get; set; }
        /// <summary>
        /// EntityContactInfo
        /// </summary>
        public Contact EntityContactInfo { get; set; }
    }
}
