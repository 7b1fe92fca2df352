/*
 * User activity record of activity type, user, time and IP address.
 */
namespace MediationPortal.RegisterData
{
    using System;

    /// <summary>
    /// Declared without partial, unlike the other entities, so no other partial declaration can
    /// extend it.
    /// </summary>
    public class log_UserActivityLog
    {
        public System.Guid GUID { get; set; }
        public System.Guid ActivityTypeGUID { get; set; }
        public string UserId { get; set; }
        public System.DateTime Timestamp { get; set; }
        public string IpAddress { get; set; }

        public virtual nom_UserActivityType nom_UserActivityType { get; set; }
    }
}
