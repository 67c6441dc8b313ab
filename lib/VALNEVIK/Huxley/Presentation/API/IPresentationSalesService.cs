using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    /// <summary>The sales register rows read from the company file.</summary>
    public interface IPresentationSalesService : IServiceBase
    {
        IEnumerable<ISaleRegisterSummary> GetAllSaleRegisterSummary(int? cardId, DateTime? fromDate, DateTime toDate);
        IEnumerable<ISaleRegisterSummary> GetSaleReturnsSummary(int? cardId);
        /// <summary>The customer's invoices still owed, oldest first.</summary>
        IEnumerable<ISaleRegisterSummary> GetSaleInvoiceSummary(int? cardId);
        /// <summary>The customer's orders with what is still to be paid on them, oldest first.</summary>
        IEnumerable<ISaleRegisterSummary> GetSaleOrderSummary(int? cardId);
        /// <summary>The customer's open orders and quotes dated in the period (either end may be left open), oldest first.</summary>
        IEnumerable<ISaleRegisterSummary> GetSaleOrderAndQuoteSummary(int? cardId, DateTime? fromDate, DateTime? toDate);
        /// <summary>How many of the item to build or buy at the location.</summary>
        IBuildOrBuySummary GetBuildOrBuySummary(int itemId, int? locationId, decimal quantity);
        /// <summary>The discounts given (as credits applied) on the invoices.</summary>
        decimal? GetSaleEventDiscountAmount(IEnumerable<int> saleEventIds);
        decimal? GetSaleEventDiscountAmountForeign(IEnumerable<int> saleEventIds);
        decimal? GetSaleOrderDiscountAmount(IEnumerable<int> saleOrderIds);
        decimal? GetSaleOrderDiscountAmountForeign(IEnumerable<int> saleOrderIds);
        /// <summary>The invoices, then the orders, numbered so, with what is still owed on each.</summary>
        IEnumerable<VALNEVIK.Huxley.Presentation.API.PresentationEntities.MPS.ImportAssist.IImportAssistSaleSummary> GetInvoiceSummary(string eventId);
    }
}
