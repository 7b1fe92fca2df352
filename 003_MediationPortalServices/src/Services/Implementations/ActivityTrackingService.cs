/*
 * Writes one user-activity row per call: it adds the entry to the log set of the context passed to
 * the constructor, then saves it asynchronously. The parameterless constructor leaves that context
 * null.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Data.Entity;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Implementations
{
    public class ActivityTrackingService : IActivityTrackingService
    {
        private readonly MediationPortalEntitiesLoggable db;

        public ActivityTrackingService()
        {
        }

        public ActivityTrackingService(MediationPortalEntitiesLoggable database)
        {
            this.db = database;
        }

        public async Task LogUserActivityAsynchrony(Guid? activity, string ip, string userId)
        {
            try
            {
                // activity.Value throws when activity is null, before the entry is added;
                // Timestamp takes local server time.
                this.db.log_UserActivityLog.Add(new RegisterData.log_UserActivityLog
                {
                    GUID = Guid.NewGuid(),
                    ActivityTypeGUID = activity.Value,
                    UserId = userId,

                    Timestamp = DateTime.Now,
                    IpAddress = ip
                });

                // The row is written only here; any failure is rethrown unchanged to the caller.
                await ((DbContext)this.db).SaveChangesAsync();
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
