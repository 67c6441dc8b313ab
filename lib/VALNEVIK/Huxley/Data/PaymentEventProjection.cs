/*
 * A flat view of a payment event for listing: its id, uids, date, event id, payee, memo, amount,
 * and whether it has a document.
 */
using System;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.Data
{
    public class PaymentEventProjection : IPaymentEventProjection
    {
        public int Id { get; set; }
        public string EventUid { get; set; }
        public Guid? LifecycleUid { get; set; }
        public DateTime DateOccurred { get; set; }
        public string EventId { get; set; }
        public string PayeeName { get; set; }
        public string Memo { get; set; }
        public decimal Amount { get; set; }
        public bool HasDocument { get; set; }
    }
}
