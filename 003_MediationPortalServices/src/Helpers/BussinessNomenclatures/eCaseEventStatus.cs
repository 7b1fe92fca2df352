/*
 * Defines fixed Guid identifiers for event statuses as static readonly fields of a nested class.
 * Guid parsing ignores case, so the upper-case strings here equal the same digits written in lower
 * case.
 */
using System;

namespace MediationPortal.Services.Helpers
{
    public static partial class BussinessNomenclatures
    {
    public static class eCaseEventStatus
    {
        public static readonly Guid WaitingConfirmartion = new Guid("160A0D5C-274A-44FD-B013-76FC932323F4");
        public static readonly Guid Confirmed = new Guid("4EAC3A98-8366-416A-B69D-27FF56D67CF3");
        public static readonly Guid FileExpectation = new Guid("A2364979-02BD-4BE5-9AF5-1AD2EF6D65BB");
        public static readonly Guid FileReceived = new Guid("4277B4B7-47C1-4505-9264-6503188FE791");
        public static readonly Guid Rejected = new Guid("E9284149-02FC-4E64-A73A-A60309EBAD36");
        public static readonly Guid Ended = new Guid("41CE2736-1DD0-4DF0-A500-0100999C05F1");
    }
}
}
