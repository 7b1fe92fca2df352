// Stand-in for ePayment, the state's payment gateway (a billing service): it keeps the payment requests it
// accepts, answers receipts, access codes and statuses, and checks each request's client id and HMAC
// (HMAC-SHA256 of the Base64 data with the shared secret from the portal's settings). A request is never paid
// by itself: only SetStatusPaid marks it paid, and that also posts the gateway's signed Notify to the
// notification address of the request.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Xml;

namespace StandIns
{
    public class Payments
    {
        private const string Receipts = "http://ereg.egov.bg/segment/R-10055";

        private class Request
        {
            public string Id;
            public string AccessCode;
            public string Status = "pending";
            public string Amount;
            public string NotificationUrl;
        }

        /// <summary>
        /// Payment requests are kept only in memory here, so after a restart each earlier id gets
        /// 404 or is left out of the look-ups, unlike ePayment, which keeps the requests it has
        /// accepted.
        /// </summary>
        private readonly ConcurrentDictionary<string, Request> requests = new ConcurrentDictionary<string, Request>();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();

        private static string Hmac(string data)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Program.Settings["EPaymentsSecretKey"])))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
            }
        }

        public void Handle(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(Program.Body(context.Request));
            if (form["ClientId"] != Program.Settings["EPaymentsClientId"] || form["Data"] == null || form["Hmac"] != Hmac(form["Data"]))
            {
                Program.Reply(context, 401, "application/json", "{\"error\":\"Невалиден клиент или HMAC\"}");
                return;
            }
            var data = (System.Collections.Generic.Dictionary<string, object>)json.DeserializeObject(Encoding.UTF8.GetString(Convert.FromBase64String(form["Data"])));
            var action = context.Request.Url.AbsolutePath.Split('/').Last();
            if (action == "registerPaymentExtended")
            {
                Program.Reply(context, 200, "application/json", Register((string)data["Request"]));
                return;
            }
            if (action == "getPaymentsById" || action == "getPaymentsStatusById")
            {
                var found = ((object[])data["requestIds"]).Select(id => Find((string)id)).Where(r => r != null)
                    .Select(r => new { id = r.Id, status = r.Status, amount = r.Amount }).ToArray();
                Program.Reply(context, 200, "application/json", json.Serialize(action == "getPaymentsById" ? (object)new { payments = found } : new { statuses = found }));
                return;
            }
            var request = Find(data.ContainsKey("PaymentRequestId") ? (string)data["PaymentRequestId"] : null);
            if (request == null)
            {
                Program.Reply(context, 404, "application/json", "{\"error\":\"Няма такава заявка за плащане\"}");
                return;
            }
            switch (action)
            {
                case "accessCode":
                    Program.Reply(context, 200, "application/json", json.Serialize(new { accessCode = request.AccessCode }));
                    break;
                case "suspend":
                    request.Status = "suspended";
                    Program.Reply(context, 200, "application/json", "{}");
                    break;
                case "setStatusPaid":
                    request.Status = "paid";
                    Program.Reply(context, 200, "application/json", "{}");
                    Notify(request);
                    break;
                case "paymentOrder":
                    Program.Reply(context, 200, "application/json", json.Serialize(new { id = request.Id, amount = request.Amount, status = request.Status }));
                    break;
                case "vposPayment":
                    // No card payment takes place here: the request's status stays as it is and
                    // only its id and the OKURL and FAILURL from the data are sent back.
                    Program.Reply(context, 200, "application/json", json.Serialize(new { id = request.Id, okUrl = data["OKURL"], failUrl = data["FAILURL"] }));
                    break;
                default:
                    Program.Reply(context, 404, "application/json", "{}");
                    break;
            }
        }

        private Request Find(string id)
        {
            Request request;
            return id != null && requests.TryGetValue(id, out request) ? request : null;
        }

        /// <summary>
        /// Accepts a PaymentRequest (R-10046) with a positive amount and a notification address; refuses any
        /// other with an unaccepted receipt.
        /// </summary>
        private string Register(string requestXml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(requestXml);
            var amount = doc.GetElementsByTagName("PaymentAmount").Cast<XmlNode>().Select(n => n.InnerText).FirstOrDefault();
            var notify = doc.GetElementsByTagName("ElectronicAdministrativeServiceNotificationURL").Cast<XmlNode>().Select(n => n.InnerText).FirstOrDefault();
            double value;
            if (!double.TryParse(amount, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) || value <= 0 || string.IsNullOrEmpty(notify))
            {
                return json.Serialize(new { acceptedReceiptXml = (string)null, unacceptedReceiptXml = "<PaymentRequestUnacceptedReceipt xmlns=\"" + Receipts + "\" />" });
            }
            var request = new Request { Id = DateTime.UtcNow.ToString("yyMMdd") + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant(), Amount = amount, NotificationUrl = notify };
            request.AccessCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            requests[request.Id] = request;
            return json.Serialize(new
            {
                acceptedReceiptXml = "<PaymentRequestAcceptedReceipt xmlns=\"" + Receipts + "\"><PaymentRequestID>" + request.Id + "</PaymentRequestID></PaymentRequestAcceptedReceipt>",
                unacceptedReceiptXml = (string)null
            });
        }

        private void Notify(Request request)
        {
            var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(json.Serialize(new { Id = request.Id, Status = "PAID", ChangeTime = DateTime.UtcNow.ToString("s") })));
            using (var client = new HttpClient())
            {
                var form = new FormUrlEncodedContent(new[]
                {
                    new System.Collections.Generic.KeyValuePair<string, string>("clientId", Program.Settings["EPaymentsClientId"]),
                    new System.Collections.Generic.KeyValuePair<string, string>("hmac", Hmac(data)),
                    new System.Collections.Generic.KeyValuePair<string, string>("data", data)
                });
                Console.WriteLine("notify " + request.Id + ": " + client.PostAsync(request.NotificationUrl, form).Result.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
