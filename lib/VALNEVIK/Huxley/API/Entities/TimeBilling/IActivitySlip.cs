using System;
using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>Time or units of an activity that an employee or supplier provided, for a customer or the business.</summary>
    public interface IActivitySlip : IAggregateRoot
    {
        string SlipID { get; set; }
        DateTime Date { get; set; }
        int ProviderCardId { get; set; }
        int? CardId { get; set; }
        int ActivityId { get; set; }
        int? JobId { get; set; }
        decimal UnitCount { get; set; }
        decimal Rate { get; set; }
        string Notes { get; set; }
        decimal AdjustmentAmount { get; set; }
        decimal AdjustmentCount { get; set; }
    }
}
