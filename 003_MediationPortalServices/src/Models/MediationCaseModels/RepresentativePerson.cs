using MediationPortal.Services.Models.FormFilingClasses;
using System;
using System.ComponentModel.DataAnnotations;

namespace MediationPortal.Services.Models.MediationCaseModels
{
    /// <summary>
    /// Represenative Person
    /// </summary>
    public class RepresentativePerson
    {
        /// <summary>
        /// Non-nullable, so a representative with no token issued shows Guid.Empty rather than
        /// null. FullAddress, by contrast, stays null until it is assigned.
        /// </summary>
        public Guid AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the FirstName. 
        /// </summary> 
        public string FirstName { get; set; }
        /// <summary>
        /// Gets or sets the MiddleName. 
        /// </summary> 
        public string MiddleName { get; set; }
        /// <summary>
        /// Gets or sets the LastName. 
        /// </summary> 
        public string LastName { get; set; }

        /// <summary>
        /// EGN
        /// </summary>
        public string EGN { get; set; }
        /// <summary>
        /// Gets or sets the Email. 
        /// </summary> 
        public string Email { get; set; }
         /// <summary>
        /// MobilePhone
        /// </summary>
        public string MobilePhone { get; set; }
        /// <summary>
        /// FullAddress
        /// </summary>        
        public FullAddress FullAddress { get; set; }
    }
}
