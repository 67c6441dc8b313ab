// Working replacement of the online payments service that electronic payments are sent to, which
// can't be had here: it keeps each payment sent, with its status, as a file of its folder of this
// machine (OnlineServerFolder.For("ElectronicPayments"), <payment id>.json) and answers with that
// file as the payment's page, where its status is read. It takes only tokens the sign-in stand-in
// issued; a payment sent again is answered from what was kept.
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Banking;
using VALNEVIK.Huxley.Utilities.Online;

namespace VALNEVIK.Huxley.Services.OnlinePayments
{
    public static class ElectronicPaymentsOnlineClient
    {
        /// <summary>A payment as the service keeps it.</summary>
        public class SentPayment
        {
            public Guid PaymentId { get; set; }
            public string EventId { get; set; }
            public DateTime DateOccurred { get; set; }
            public decimal Amount { get; set; }
            public int Payments { get; set; }
            public DateTime BankProcessingDate { get; set; }
            public DateTime SystemProcessingDate { get; set; }
            public string SentBy { get; set; }
            public string Status { get; set; }
        }

        public static PurplePayResponse Send(string accessToken, ICashPaymentEvent paymentEvent, DateTime bankProcessingDate, DateTime systemProcessingDate)
        {
            var user = OnlineServerFolder.UserOf(accessToken);
            if (user == null)
            {
                return new PurplePayResponse(HttpStatusCode.Unauthorized, "", "", "", "", "");
            }
            var id = paymentEvent.UID ?? Guid.NewGuid();
            var file = Path.Combine(OnlineServerFolder.For("ElectronicPayments"), id.ToString("N") + ".json");
            if (!File.Exists(file))
            {
                var payment = new SentPayment
                {
                    PaymentId = id, EventId = paymentEvent.EventId, DateOccurred = paymentEvent.DateOccurred, Amount = paymentEvent.PaidAmount, Payments = paymentEvent.Lines.Count(),
                    BankProcessingDate = bankProcessingDate, SystemProcessingDate = systemProcessingDate, SentBy = user, Status = "Awaiting approval",
                };
                File.WriteAllText(file, JsonConvert.SerializeObject(payment, Formatting.Indented));
            }
            return new PurplePayResponse(HttpStatusCode.OK, new Uri(file).AbsoluteUri, accessToken, id.ToString(), "AU", "");
        }
    }
}
