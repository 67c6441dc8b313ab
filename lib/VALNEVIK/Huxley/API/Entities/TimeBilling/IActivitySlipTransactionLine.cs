using System;

namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>One activity slip billed: the units and amount of it billed now.</summary>
    public interface IActivitySlipTransactionLine
    {
        int ActivitySlipTransactionId { get; set; }
        int ActivitySlipId { get; set; }
        int ActivityId { get; set; }
        int? JobId { get; set; }
        DateTime ActivitySlipDate { get; set; }
        string Notes { get; set; }
        decimal Rate { get; set; }
        decimal Units { get; set; }
        decimal Amount { get; set; }
        decimal CostPerHour { get; set; }
    }
}
