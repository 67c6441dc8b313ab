/*
 * Records one activity slip: the provider card, the optional customer card and job, the activity,
 * units and rate, plus an adjustment to both amount and units. An Id of zero means it has not been
 * saved.
 */
using System;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Data
{
    public class ActivitySlip : IActivitySlip
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string SlipID { get; set; }
        public DateTime Date { get; set; }
        public int ProviderCardId { get; set; }
        public int? CardId { get; set; }
        public int ActivityId { get; set; }
        public int? JobId { get; set; }
        public decimal UnitCount { get; set; }
        public decimal Rate { get; set; }
        public string Notes { get; set; }
        public decimal AdjustmentAmount { get; set; }
        public decimal AdjustmentCount { get; set; }
    }
}
