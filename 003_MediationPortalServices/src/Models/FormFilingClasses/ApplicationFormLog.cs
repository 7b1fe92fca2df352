/*
 * Describes one logged action on a form revision: the action type by name and GUID, a message, a
 * timestamp, and the acting user as both an id string and a UserInfo object.
 */
using System;

namespace MediationPortal.Services.Models.FormFilingClasses
{
    public class ApplicationFormLog
    {
        public Guid GUID { get; set; }

        public string Message { get; set; }

        public string ActionTypeName { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The user id is a string, while every other identifier in this class is a Guid.
        /// </summary>
        public string UserGUID { get; set; }

        public UserInfo User { get; set; }

        public Guid ActionTypeGUID { get; set; }

        public Guid FormRevisionGUID { get; set; }
    }
}
