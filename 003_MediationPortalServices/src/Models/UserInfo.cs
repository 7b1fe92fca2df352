/*
 * Holds the signed-in user's identity and profile: authentication and login-mode flags, id and
 * user name, personal names, EGN, EIK, email, role id and three optional mediator GUIDs.
 */
using System;
using System.Security.Claims;

namespace MediationPortal.Services.Models
{
    public class UserInfo
    {
        public UserInfo()
        {
        }

        /// <summary>
        /// These four properties have private setters, so only code inside this class can change
        /// them.
        /// </summary>
        public bool IsAuthenticated { get; private set; }

        public string Id { get; private set; }

        public string UserName { get; private set; }
        public bool IsSignatureLogin { get; private set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string EGN { get; set; }
        public string EIK { get; set; }
        public string Email { get; set; }
        public string RoleId { get; set; }
        public Guid? PrimaryMediatorGUID { get; set; }
        public Guid? AdditinalMediatorGUID { get; set; }
        public Guid? MediatorGUID { get; set; }
    }
}
