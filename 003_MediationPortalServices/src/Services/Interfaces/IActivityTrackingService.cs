/*
 * Declares one asynchronous call that records a nullable activity Guid with an IP and a user id.
 */
using System;
using System.Threading.Tasks;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IActivityTrackingService
    {
        Task LogUserActivityAsynchrony(Guid? activity, string ip, string userId);
    }
}
