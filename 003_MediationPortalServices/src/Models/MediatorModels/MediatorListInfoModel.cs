/*
 * Holds one row of the public mediator list, which has the same fields as the admin row except the
 * incoming number.
 */
using System;

namespace MediationPortal.Services.Models.MediatorModels
{
    public class MediatorListInfoModel
    {
        public Guid MediatorGUID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string StatusName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime DateCreated { get; set; }
    }
}
