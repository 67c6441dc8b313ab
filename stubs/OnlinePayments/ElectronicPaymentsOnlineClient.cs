// Stand-in for the online payments service that electronic payments are sent to: it cannot be
// reached here, so every payment sent is answered "service unavailable" with nowhere to go on to.
using System;
using System.Net;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Banking;

namespace VALNEVIK.Huxley.Services.OnlinePayments
{
    public static class ElectronicPaymentsOnlineClient
    {
        public static PurplePayResponse Send(string accessToken, ICashPaymentEvent paymentEvent, DateTime bankProcessingDate, DateTime systemProcessingDate)
        {
            return new PurplePayResponse(HttpStatusCode.ServiceUnavailable, "", "", "", "", "");
        }
    }
}
