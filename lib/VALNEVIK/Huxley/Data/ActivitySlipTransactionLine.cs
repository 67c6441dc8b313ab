/*
 * One line of an activity slip transaction, linking it to a slip, an activity and an optional job,
 * with the slip date, notes, rate, units, amount and cost per hour.
 */
using System;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    public class ActivitySlipTransactionLine : IActivitySlipTransactionLine
    {
        public int ActivitySlipTransactionId { get; set; }
        public int ActivitySlipId { get; set; }
        public int ActivityId { get; set; }
        public int? JobId { get; set; }
        public DateTime ActivitySlipDate { get; set; }
        public string Notes { get; set; }
        public decimal Rate { get; set; }
        public decimal Units { get; set; }
        public decimal Amount { get; set; }
        public decimal CostPerHour { get; set; }
    }
}
