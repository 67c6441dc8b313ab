using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>
    /// A customer's chargeable activity slips in total (the units and their value at the slips' rates),
    /// or one slip of a customer's: its value, adjustment and what is billed of it, in money and units.
    /// </summary>
    public interface IActivitySlipSummary : ILookupKey
    {
        int? CustomerId { get; }
        string CustomerName { get; }
        decimal Units { get; }
        decimal Amount { get; }
        ActivityUnit ActivityUnitType { get; }
        int ActivityId { get; }
        int? JobId { get; }
        DateTime Date { get; }
        string Notes { get; }
        decimal Rate { get; }
        ITaxCode TaxCode { get; }
        decimal Actual { get; }
        decimal ActualinUnits { get; }
        decimal AdjustmentAmount { get; }
        decimal AdjustmentUnits { get; }
        decimal Billed { get; }
        decimal BilledinUnits { get; }
    }
}
