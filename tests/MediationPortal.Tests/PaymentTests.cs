/*
 * Checks that the fee for a mediator filing can only be marked paid through the payment gateway's
 * signed notification. It reads the payment instructions and status, then confirms that a notice
 * signed with the wrong secret is rejected by the portal and by the gateway. Only Forms.Pay makes
 * the form paid, and the citizen then receives mail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MediationPortal.Tests
{
    [Collection("Site")]
    public class PaymentTests
    {
        private readonly SiteFixture site;

        public PaymentTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void FeeIsPaidOnlyThroughTheGatewayWhichNotifiesThePortal()
        {
            var egn = SiteFixture.NewEgn();
            var email = egn + "@example.bg";
            var client = site.SignIn("Тест Тестов Тестов", email, egn);
            JObject filed;
            var guid = (string)Forms.FileMediator(client, egn, email, out filed)["GUID"];
            var payment = Forms.Json(client, "FormFiling/RegisterMediator/GetApplicationForPaymentInstructionsForm?id=" + guid)["ResultData"]["Payment"];
            var request = (string)payment["PaymentCode"];
            var code = (string)payment["AccessCode"];
            Assert.Contains("очаква плащане", (string)filed["Message"]);
            var statuses = JObject.Parse(client.GetStringAsync("Payment/ePayment/GetPaymentsStatusById?requestIds=" + request).Result);
            Assert.False(string.IsNullOrEmpty(code));
            Assert.Equal("pending", (string)statuses["statuses"][0]["status"]);
            // The order data is base64-encoded JSON that holds only the payment request id.
            Assert.Equal("{\"PaymentRequestId\":\"" + request + "\"}", Encoding.UTF8.GetString(Convert.FromBase64String((string)payment["order"]["Data"])));
            // The vpos data must send the gateway back to the portal's Successfull action on
            // success.
            Assert.Contains("\"OKURL\":\"http://127.0.0.1:8080/Payment/ePayment/Successfull\"", Encoding.UTF8.GetString(Convert.FromBase64String((string)payment["vpos"]["Data"])));

            var notice = "{\"Id\":\"" + request + "\",\"Status\":\"PAID\",\"ChangeTime\":\"2026-01-01T00:00:00\"}";
            // Both the portal's notify endpoint and the gateway itself reject messages signed with
            // a secret they do not share. The portal answers result false, and the gateway answers
            // 401.
            var forged = site.Client.PostAsync("Payment/ePayment/Notify", Forms.Signed(notice, "clientId", "hmac", "data", "wrong-secret")).Result.Content.ReadAsStringAsync().Result;
            var refused = new HttpClient().PostAsync("http://127.0.0.1:8091/api/paymentRequest/setStatusPaid",
                Forms.Signed("{\"PaymentRequestId\":\"" + request + "\",\"PaymentMethod\":1,\"PaymentDescription\":\"x\"}", "ClientId", "Hmac", "Data", "wrong-secret")).Result;
            Assert.Equal("{\"result\":false}", forged);
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            // Neither rejected message may mark the form paid.
            Assert.False(Forms.IsPaid(client, guid));

            Forms.Pay(client, guid);
            Assert.True(Forms.IsPaid(client, guid));

            var mail = SiteFixture.Stored("mail");
            Assert.Contains(Directory.GetFiles(mail), f => File.ReadAllText(f).Contains("To: " + email));
        }
    }
}
