/*
 * Declares a registration check by EGN, sending a message for a form, and a sent-message status
 * lookup.
 */
using System;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IEDeliveryService
    {
        bool CheckPersonHasRegistration(string EGN);
        string SendMessage(Guid formGuid);
        string GetSentMessageStatus(int sentMessageId);
    }
}
