/*
 * Gives fixed Guid values for the three states of a training organization, approved, pending
 * approval and suspended activity, compared by Guid equality.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eTrainingOrganizationStatus
    {
        public static readonly Guid Approved = new Guid("89fa5529-3934-421b-8635-636fe04e6624");
        public static readonly Guid PendingApproval = new Guid("58d0a5bd-c123-44ce-a08f-dc78bb82c295");
        public static readonly Guid SuspendedActivity = new Guid("cbb27483-46dc-4550-8884-26f6fda9e949");
    }
}
}
