/*
 * Writes one row to the log_ExceptionLog table for each exception passed in. It uses a
 * MediationPortalEntitiesLoggable context that it either creates itself or receives from the
 * caller.
 */
using MediationPortal.RegisterData;
using System;

namespace MediationPortal.Services.Helpers
{
    public class ExceptionLogger
    {
        private readonly MediationPortalEntitiesLoggable db;

        public ExceptionLogger()
        {
            db = new MediationPortalEntitiesLoggable();
        }

        public ExceptionLogger(MediationPortalEntitiesLoggable database)
        {
            db = database;
        }

        /// <summary>
        /// Saves at once, so any other changes pending on a context passed to the second
        /// constructor are saved in the same call. For example, additionalMessage "Save failed"
        /// with ex.Message "X" and no inner exception gives "Save failed. X"; the Timestamp is in
        /// UTC.
        /// </summary>
        public void LogException(Exception ex, string IpAddress = null, string userId = null, string additionalMessage = null)
        {
            var e = new log_ExceptionLog
            {
                GUID = Guid.NewGuid(),
                Message = additionalMessage != null ? additionalMessage + ". " + ex.GetFullExceptionMessage() : ex.GetFullExceptionMessage(),
                StackTrace = ex.StackTrace,
                Type = ex.GetType().ToString(),
                IPAddress = IpAddress,
                UserId = userId,
                Timestamp = DateTime.UtcNow
            };

            db.log_ExceptionLog.Add(e);
            db.SaveChanges();
        }     
    }
}
