/*
 * Holds one row of the admin mediator list: GUID, names, status, registration number, creation
 * date and an incoming number.
 */
using System;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorListAdminInfoModel
    {
        public Guid MediatorGUID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StatusName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime DateCreated { get; set; }
        public string IncomingNumber { get; set; }

        /// <summary>
        /// IncomingNumber starts as an empty string rather than null.
        /// </summary>
        public MediatorListAdminInfoModel()
        {
            IncomingNumber = "";
        }
    }
}
