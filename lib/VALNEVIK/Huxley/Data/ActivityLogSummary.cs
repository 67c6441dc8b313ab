/*
 * One row of the activity log: slip identifier, date, activity and customer names, units, rate,
 * amount and notes.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ActivityLogSummary : IActivityLogSummary
    {
        public int Id { get; set; }
        public string SlipID { get; set; }
        public DateTime Date { get; set; }
        public string ActivityName { get; set; }
        public string CustomerName { get; set; }
        public decimal UnitCount { get; set; }
        public decimal Rate { get; set; }
        public decimal Amount { get; set; }
        public string Notes { get; set; }
    }
}
