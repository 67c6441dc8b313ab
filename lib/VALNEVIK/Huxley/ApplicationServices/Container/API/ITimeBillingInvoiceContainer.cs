using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>
    /// A customer's activity slips for a time billing invoice: those still to bill and those billed
    /// in full, and, on saving, the slips whose adjustments are kept and those billed on the invoice.
    /// </summary>
    public interface ITimeBillingInvoiceContainer : IObjectContainer
    {
        IEnumerable<IActivitySlipSummary> WorkInProgressActivitySlips { get; }
        IEnumerable<IActivitySlipSummary> CompletedActivitySlips { get; }
        List<TimeBillingInvoiceActivitySlipsContainer> ActivitySlipsToSave { get; set; }
        List<TimeBillingInvoiceActivitySlipsContainer> ActivitySlipsToInvoice { get; set; }
        bool CheckJob { get; set; }
        bool WorkinDollar { get; set; }
    }
}
