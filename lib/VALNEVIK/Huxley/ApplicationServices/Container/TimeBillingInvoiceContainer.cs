/*
 * Holds the activity slips for a time billing invoice: the work-in-progress and completed
 * summaries, the slip containers to save and to invoice, and the CheckJob and WorkinDollar flags.
 * Every collection starts null.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class TimeBillingInvoiceContainer : ITimeBillingInvoiceContainer
    {
        public IEnumerable<IActivitySlipSummary> WorkInProgressActivitySlips { get; set; }
        public IEnumerable<IActivitySlipSummary> CompletedActivitySlips { get; set; }
        public List<TimeBillingInvoiceActivitySlipsContainer> ActivitySlipsToSave { get; set; }
        public List<TimeBillingInvoiceActivitySlipsContainer> ActivitySlipsToInvoice { get; set; }
        public bool CheckJob { get; set; }
        public bool WorkinDollar { get; set; }
    }
}
