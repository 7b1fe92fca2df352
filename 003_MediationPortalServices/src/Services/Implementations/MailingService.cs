/*
 * Sends email through one SMTP server whose credentials, host, port and sender address come from
 * app settings held in static fields. SendEmail builds a single message for all valid recipients
 * and sends it asynchronously. SendEventEmails and SendEventEmailsStrB instead send one message
 * per dictionary entry over a shared client, appending that entry's key to the common body. Every
 * send method screens addresses with IsValidEmail and keeps a per-address report, and exceptions
 * come back as an exception result instead of being thrown.
 */
using MediationPortal.Services.Helpers;
using MediationPortal.Services.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web.Configuration;

namespace MediationPortal.Services.Services.Implementations
{
    public class MailingService : IMailingService
    {
        /// <summary>
        /// These settings are read once, when the type is first used; if EMailSMTPPORT is missing
        /// or not a number, int.Parse throws during type initialization and the whole class becomes
        /// unusable.
        /// </summary>
        private static string USERNAME = WebConfigurationManager.AppSettings["EMailUsername"];
        private static string PASSWORD = WebConfigurationManager.AppSettings["EMailPassword"];
        private static string HOST = WebConfigurationManager.AppSettings["EMailSMTPServer"];
        private static int PORT = int.Parse(WebConfigurationManager.AppSettings["EMailSMTPPORT"]);
        private static string SENDER = WebConfigurationManager.AppSettings["EMailAddress"];

        /// <summary>
        /// Returns the per-address report only when successfulSubmissionMessage is true; otherwise
        /// the success result carries no messages.
        /// </summary>
        public async Task<OperationResult<string>> SendEmail(string body, string subject, List<string> recipients, bool isHTML = false, bool successfulSubmissionMessage = false, bool sendPrivate = false)
        {
            try
            {
                MailMessage message = new MailMessage();
                message.Body = body;
                message.Subject = subject;
                message.From = new MailAddress(SENDER);
                message.IsBodyHtml = isHTML;

                var additionalmessages = new List<string>();
                // Invalid addresses are only noted and skipped, so one bad address does not stop
                // the message reaching the rest.
                foreach (var item in recipients)
                {
                    if (IsValidEmail(item))
                    {
                        // With sendPrivate every address goes to Bcc, so recipients cannot see
                        // each other.
                        if (sendPrivate) message.Bcc.Add(item); else message.To.Add(item);
                        // This line is written before sending, so it means the address passed
                        // validation, not that delivery happened.
                        additionalmessages.Add("Успешно изпратено до: " + item);
                    }
                    else
                    {
                        additionalmessages.Add("Неуспешно изпратено до: " + item + ". Невалиден е-мейл.");
                    }
                }

                using (SmtpClient smtp = new SmtpClient())
                {
                    var basicAuthenticationInfo = new NetworkCredential(USERNAME, PASSWORD);
                    smtp.Credentials = basicAuthenticationInfo;
                    smtp.Host = HOST;
                    smtp.Port = PORT;
                    smtp.EnableSsl = true;

                    // If this throws, the report built above is dropped and the catch returns only
                    // the exception.
                    await smtp.SendMailAsync(message);

                    if(successfulSubmissionMessage)
                        return OperationResult<string>.Success(null, "Изпратен/и е-мейл/и", additionalmessages);
                    else
                        return OperationResult<string>.Success(null, null);
                }
            }
            catch (Exception ex)
            {
                // Logs under the current user's id, or "N/A" when no context is set.
                var user = CustomAppContext.Current != null ? CustomAppContext.Current.UserId : "N/A";
                new ExceptionLogger().LogException(ex, null, user);
                return OperationResult<string>.Exception(ex);
            }
        }

        /// <summary>
        /// Each dictionary key is the recipient-specific text appended to body, and each value is
        /// the address. Because keys are unique, two recipients cannot receive identical appended
        /// text.
        /// </summary>
        public async Task<OperationResult<string>> SendEventEmails(string body, string subject, Dictionary<string,string> recipiendsContent, bool isHTML = false)
        {
            try
            {
                var additionalmessages = new List<string>();
                // This method never awaits, so all sending finishes synchronously before the
                // returned task is handed back.
                using (SmtpClient smtp = new SmtpClient())
                {
                    var basicAuthenticationInfo = new NetworkCredential(USERNAME, PASSWORD);
                    smtp.Credentials = basicAuthenticationInfo;
                    smtp.Host = HOST;
                    smtp.Port = PORT;
                    smtp.EnableSsl = true;

                    foreach (var item in recipiendsContent)
                    {
                        MailMessage message = new MailMessage();
                        message.Body = body + item.Key;
                        message.Subject = subject;
                        message.From = new MailAddress(SENDER);
                        message.IsBodyHtml = isHTML;
                        if (IsValidEmail(item.Value))
                        {
                            message.To.Add(item.Value);
                            // Interpolating the pair writes it as "[key, value]", so the report
                            // line shows the appended content as well as the address.
                            additionalmessages.Add($"Успешно изпратено до: {item}");
                            // Messages go out one at a time. If one send throws, the earlier ones
                            // are already delivered, but the result is only the exception, without
                            // the report.
                            // One client sends every message in turn; Mono's refuses a second SendMailAsync while the
                            // first is still winding down.
                            smtp.Send(message);
                        }
                        else
                        {
                            additionalmessages.Add($"Неуспешно изпратено до: {item}. Невалиден е-мейл.");
                        }
                    }
                }
                return OperationResult<string>.Success(null, "Изпратен/и е-мейл/и", additionalmessages);
            }
            catch (Exception ex)
            {
                // Unlike SendEmail, the exception is returned here without being logged.
                return OperationResult<string>.Exception(ex);
            }
        }

        /// <summary>
        /// Follows the same flow as SendEventEmails, except that the shared body comes from a
        /// StringBuilder converted to a string once per recipient.
        /// </summary>
        public async Task<OperationResult<string>> SendEventEmailsStrB(System.Text.StringBuilder body, string subject, Dictionary<string,string> recipiendsContent, bool isHTML = false)
        {
            try
            {
                var additionalmessages = new List<string>();
                using (SmtpClient smtp = new SmtpClient())
                {
                    var basicAuthenticationInfo = new NetworkCredential(USERNAME, PASSWORD);
                    smtp.Credentials = basicAuthenticationInfo;
                    smtp.Host = HOST;
                    smtp.Port = PORT;
                    smtp.EnableSsl = true;

                    foreach (var item in recipiendsContent)
                    {
                        MailMessage message = new MailMessage();
                        message.Body = body.ToString() + item.Key;
                        message.Subject = subject;
                        message.From = new MailAddress(SENDER);
                        message.IsBodyHtml = isHTML;
                        if (IsValidEmail(item.Value))
                        {
                            message.To.Add(item.Value);
                            additionalmessages.Add($"Успешно изпратено до: {item}");
                            // One client sends every message in turn; Mono's refuses a second SendMailAsync while the
                            // first is still winding down.
                            smtp.Send(message);
                        }
                        else
                        {
                            additionalmessages.Add($"Неуспешно изпратено до: {item}. Невалиден е-мейл.");
                        }
                    }
                }
                // Reached only when every attempted send succeeded.
                return OperationResult<string>.Success(null, "Изпратен/и е-мейл/и", additionalmessages);
            }
            catch (Exception ex)
            {
                return OperationResult<string>.Exception(ex);
            }
        }

        public bool IsValidEmail(string strIn)
        {
            // Return true if strIn is in valid e-mail format.
            try
            {
                return Regex.IsMatch(strIn,
                       @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            }
            catch (Exception)
            {
                // Regex.IsMatch throws on a null input, so a null address counts as invalid.
                return false;
            }
        }
    }
}
