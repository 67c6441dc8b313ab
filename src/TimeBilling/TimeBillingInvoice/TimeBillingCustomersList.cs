/*
 * Loads customer activity-slip summaries from the time billing presentation service. The base load
 * reaches them through GetDataObjectList, and GetCustomersList makes the same call for direct
 * callers.
 */
namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling.TimeBillingInvoice
{
    using System.Collections.Generic;
    using Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API;
    using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
    using VALNEVIK.Huxley.UI.Controllers.Base;
    using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

    public class TimeBillingCustomersList : BaseControllerBusinessObject<IPresentationTimeBillingService, IActivitySlipSummary, UIActivitySlipSummary>
    {
        public TimeBillingCustomersList()
        {
            LoadDataOnBackgroundWorker = true;
        }

        protected override IEnumerable<IActivitySlipSummary> GetDataObjectList()
        {
            return GetCustomersList();
        }

        public IEnumerable<IActivitySlipSummary> GetCustomersList()
        {
            // Each call asks the service again; nothing is cached here.
            return ObjectService.GetCustomerSummary();
        }
    }
}
