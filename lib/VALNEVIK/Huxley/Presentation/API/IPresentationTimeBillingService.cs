/*
 * Declares the single time billing query. It takes no arguments, so the caller cannot narrow the
 * result by date or customer.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationTimeBillingService : IServiceBase
    {
        /// <summary>Each customer's chargeable activity slips in total.</summary>
        IEnumerable<IActivitySlipSummary> GetCustomerSummary();
    }
}
