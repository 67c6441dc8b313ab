using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The purchases register rows read from the company file.</summary>
    public interface IPresentationPurchasesService : IServiceBase
    {
        IEnumerable<IPurchaseRegisterSummary> GetAllPurchaseRegisterSummary(int? cardId, DateTime? fromDate, DateTime toDate);
        IEnumerable<IPurchaseRegisterSummary> GetPurchaseReturnsSummary(int? cardId);
        IEnumerable<IPurchaseRegisterSummary> GetPurchaseOrderAndQuoteSummary(int cardId, DateTime? fromDate, DateTime? toDate);
        /// <summary>The discounts taken on the bills: debits to the discounts account settled against them.</summary>
        decimal? GetPurchaseEventDiscountAmount(IEnumerable<int> purchaseEventIds);
        decimal? GetPurchaseEventDiscountAmountForeign(IEnumerable<int> purchaseEventIds);
        decimal? GetPurchaseOrderDiscountAmount(IEnumerable<int> purchaseOrderIds);
        decimal? GetPurchaseOrderDiscountAmountForeign(IEnumerable<int> purchaseOrderIds);
        /// <summary>Units of an item at a location, as a line of what is to be bought or received.</summary>
        IBuildOrBuySummary GetBuildOrBuySummary(int itemId, int locationId, decimal quantity);
    }
}
