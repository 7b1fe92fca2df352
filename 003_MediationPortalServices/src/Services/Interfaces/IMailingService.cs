/*
 * Declares e-mail address checks and sending. SendEmail sends one body to a recipient list, and
 * its flags default to false. The event variants take a dictionary of participant content; one
 * takes a string body and the other a StringBuilder.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using MediationPortal.Services.Helpers;

namespace MediationPortal.Services.Services.Interfaces
{
    public interface IMailingService
    {
        bool IsValidEmail(string strIn);
        Task<OperationResult<string>> SendEmail(string body, string subject, List<string> recipients, bool isHTML = false, bool successfulSubmissionMessage = false, bool sendPrivate = false);
        Task<OperationResult<string>> SendEventEmails(string body, string subject, Dictionary<string, string> participantsContent, bool isHTML);
        Task<OperationResult<string>> SendEventEmailsStrB(StringBuilder body, string subject, Dictionary<string, string> recipiendsContent, bool isHTML = false);
    }
}
