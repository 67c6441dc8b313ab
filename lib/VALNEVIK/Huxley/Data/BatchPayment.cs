using System;
using VALNEVIK.Huxley.API.MSuper;
using VALNEVIK.Huxley.API.Projections;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>A batch of superannuation payments sent to the super payment service, with the status it last reported.</summary>
    public class BatchPayment : IBatchPaymentProjection
    {
        public int Id { get; set; }
        public Guid BatchPaymentId { get; set; }
        public int PaySuperRecordId { get; set; }
        public DateTime DateOccurred { get; set; }
        public string EventIdentifier { get; set; }
        public decimal Amount { get; set; }
        public BatchPaymentStatus Status { get; set; } = new BatchPaymentStatus();
    }
}
