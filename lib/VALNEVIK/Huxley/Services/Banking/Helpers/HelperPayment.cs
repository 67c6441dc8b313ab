using System;
using VALNEVIK.Huxley.ApplicationServices.Banking.Helpers;

namespace VALNEVIK.Huxley.Services.Banking.Helpers
{
    /// <summary>The payment in full of a sale or purchase started from another screen: its account, date, number, card, memo and amount.</summary>
    internal class HelperPayment : IPayBillHelperObject, IReceivePaymentHelperObject
    {
        public HelperPayment(IHelperObject source)
        {
            EventAccountId = source.EventAccountId;
            DateOccurred = source.DateOccurred;
            EventId = source.EventId;
            CardId = source.CardId;
            Memo = source.Memo;
            EventAmount = source.EventAmount;
        }

        public int EventAccountId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string EventId { get; set; }
        public int? CardId { get; set; }
        public string Memo { get; set; }
        public decimal EventAmount { get; set; }
    }
}
