// Stand-in for eDelivery, the state's secure delivery service (SOAP): a small register of the people with a
// profile (by EGN: a few here and those listed in edelivery/profiles.txt of the data folder), SendMessage keeping each message with its attachments under edelivery/ in the data folder
// and answering its id, and GetSentMessageStatus for those messages.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Threading;

namespace StandIns
{
    public class EDelivery
    {
        private const string Service = "https://edelivery.egov.bg/services/integration";
        private const string Contracts = "http://schemas.datacontract.org/2004/07/EDelivery.Common.DataContracts";

        /// <summary>
        /// Only these EGNs and the lines of edelivery/profiles.txt count as having a profile here,
        /// unlike eDelivery, which answers from its own register of profiles.
        /// </summary>
        private static readonly string[] Known = { "7803150047", "8207220162", "7001010011" };

        private static bool HasProfile(string egn)
        {
            var file = System.IO.Path.Combine(Program.DataDirectory, "edelivery", "profiles.txt");
            return Known.Contains(egn) || (System.IO.File.Exists(file) && System.IO.File.ReadAllLines(file).Contains(egn));
        }

        private readonly ConcurrentDictionary<int, DateTime> messages = new ConcurrentDictionary<int, DateTime>();
        private int lastId;

        public void Handle(HttpListenerContext context)
        {
            var request = Soap.Operation(context);
            switch (request.LocalName)
            {
                case "CheckPersonHasRegistration":
                    var egn = Soap.Text(request, "personId");
                    Soap.Reply(context, "<CheckPersonHasRegistrationResponse xmlns=\"" + Service + "\"><CheckPersonHasRegistrationResult xmlns:a=\"" + Contracts + "\">"
                        + "<a:HasRegistration>" + (HasProfile(egn) ? "true" : "false") + "</a:HasRegistration><a:PersonIdentificator>" + Soap.Escape(egn) + "</a:PersonIdentificator>"
                        + "</CheckPersonHasRegistrationResult></CheckPersonHasRegistrationResponse>");
                    break;
                case "SendMessage":
                    if (!HasProfile(Soap.Text(request, "receiverUniqueIdentifier")))
                    {
                        Program.Reply(context, 500, "text/xml", "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>Няма профил</faultstring></s:Fault></s:Body></s:Envelope>");
                        return;
                    }
                    var id = Interlocked.Increment(ref lastId);
                    messages[id] = DateTime.Now;
                    Program.Store("edelivery", "-" + id + ".xml", request.OuterXml);
                    Soap.Reply(context, "<SendMessageResponse xmlns=\"" + Service + "\"><SendMessageResult>" + id + "</SendMessageResult></SendMessageResponse>");
                    break;
                case "GetSentMessageStatus":
                    DateTime sent;
                    // Sent messages are kept only in memory here, so after a restart each earlier
                    // id gets the nil result, unlike eDelivery, which keeps the messages sent
                    // through it.
                    var known = messages.TryGetValue(int.Parse(Soap.Text(request, "messageId")), out sent);
                    Soap.Reply(context, "<GetSentMessageStatusResponse xmlns=\"" + Service + "\">" + (known
                        ? "<GetSentMessageStatusResult xmlns:a=\"" + Contracts + "\"><a:DateReceived>" + sent.ToString("s") + "</a:DateReceived></GetSentMessageStatusResult>"
                        : "<GetSentMessageStatusResult i:nil=\"true\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\" />") + "</GetSentMessageStatusResponse>");
                    break;
                default:
                    Program.Reply(context, 500, "text/xml", "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><s:Fault><faultcode>s:Client</faultcode><faultstring>Unknown operation</faultstring></s:Fault></s:Body></s:Envelope>");
                    break;
            }
        }
    }
}
