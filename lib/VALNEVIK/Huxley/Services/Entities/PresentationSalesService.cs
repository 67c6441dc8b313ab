/*
 * Builds sales register rows from the stored invoices, orders and quotes, and sums the discounts
 * settled against invoices and orders. Each register query loads a card id-to-name map and turns
 * every sale record into a summary through one shared projection that labels its type and status.
 * It then filters by customer and date and sorts. Invoices come from sale events and orders and
 * quotes from their own tables, so one Sale projection serves all three. The discount sums first
 * find the sale events made on the discount screen, then read the settlement lines through which
 * those credits were applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Sales register rows: the stored invoices, orders and quotes of one customer or of all,
    /// newest first, with the customer's name.
    /// </summary>
    public class PresentationSalesService : IPresentationSalesService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationSalesService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<ISaleRegisterSummary> GetAllSaleRegisterSummary(int? cardId, DateTime? fromDate, DateTime toDate)
        {
            // Both bounds are inclusive. No from date means no lower bound, while the to date
            // always applies.
            return Rows(cardId).Where(r => (fromDate == null || r.Date >= fromDate.Value) && r.Date <= toDate).ToList();
        }

        /// <summary>Returns (invoices with a negative total) not yet settled, whatever their date.</summary>
        public IEnumerable<ISaleRegisterSummary> GetSaleReturnsSummary(int? cardId)
        {
            // Rows labels every sale event an invoice, so a return here is any sale event with a
            // negative total and a nonzero balance of either sign.
            return Rows(cardId).Where(r => r.SaleType == "Invoice" && r.Amount < 0 && r.BalanceDue != 0).ToList();
        }

        public IEnumerable<ISaleRegisterSummary> GetSaleInvoiceSummary(int? cardId)
        {
            // Only open invoices with a positive total are kept, so credits are left out. The
            // result is re-sorted oldest first, and because the sort is stable, rows on the same
            // date keep the descending invoice-number order from Rows.
            return Rows(cardId).Where(r => r.Status == SaleRegisterStatus.OpenInvoice && r.Amount > 0).OrderBy(r => r.Date).ToList();
        }

        public IEnumerable<ISaleRegisterSummary> GetSaleOrderSummary(int? cardId)
        {
            var names = _database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // Orders of every status are included, oldest first, and a null card id takes all
            // customers.
            return _database.Table<SaleOrder>().Where(s => cardId == null || s.CardId == cardId).OrderBy(s => s.DateOccurred)
                .Select(s => { var row = (SaleRegisterSummary)Row(s, "Order", SaleRegisterStatus.Order, names); row.BalanceDue = s.BalanceDue; return (ISaleRegisterSummary)row; }).ToList();
        }

        public IEnumerable<ISaleRegisterSummary> GetSaleOrderAndQuoteSummary(int? cardId, DateTime? fromDate, DateTime? toDate)
        {
            var names = _database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // Only open orders are taken, but every quote is. Each of the card and date filters is
            // skipped when null and inclusive when given.
            return _database.Table<SaleOrder>().Where(s => s.Status == API.Enums.SaleOrderStatus.Open).Select(s => Row(s, "Order", SaleRegisterStatus.Order, names))
                .Concat(_database.Table<SaleQuote>().Select(s => Row(s, "Quote", SaleRegisterStatus.Quote, names)))
                .Where(r => (cardId == null || r.CardId == cardId) && (fromDate == null || r.Date >= fromDate.Value) && (toDate == null || r.Date <= toDate.Value))
                .OrderBy(r => r.Date).ToList();
        }

        public IEnumerable<Presentation.API.PresentationEntities.MPS.ImportAssist.IImportAssistSaleSummary> GetInvoiceSummary(string eventId)
        {
            var names = _database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // The invoice number is matched exactly in both invoices and orders, so one number can
            // return a row of each. The customer name is null when the sale has no card or its
            // card is missing.
            return _database.Table<SaleEvent>().Where(s => s.InvoiceNumber == eventId).Select(s => new { Sale = (Sale)s, Type = SaleRegisterType.SaleInvoice })
                .Concat(_database.Table<SaleOrder>().Where(s => s.InvoiceNumber == eventId).Select(s => new { Sale = (Sale)s, Type = SaleRegisterType.SaleOrder }))
                .Select(s => new ImportAssistSaleSummary { RecordId = s.Sale.Id, SalesType = s.Type, InvoiceNumber = s.Sale.InvoiceNumber, CustomerName = s.Sale.CardId.HasValue && names.ContainsKey(s.Sale.CardId.Value) ? names[s.Sale.CardId.Value] : null, TotalAmount = s.Sale.TotalAmount, BalanceDue = s.Sale.BalanceDue })
                .ToList();
        }

        public IBuildOrBuySummary GetBuildOrBuySummary(int itemId, int? locationId, decimal quantity)
        {
            // An explicit location wins. Otherwise the primary location's id is used, or 0 when no
            // location is primary.
            var location = locationId ?? _database.Table<Location>().FirstOrDefault(l => l.IsPrimary)?.Id ?? 0;
            return new BuildOrBuySummary { ItemId = itemId, LocationId = location, Quantity = quantity };
        }

        public decimal? GetSaleEventDiscountAmount(IEnumerable<int> saleEventIds)
        {
            // Only lines that settle a credit against a sale event whose id is among the given ids
            // count. With no matches the sum is 0, never null.
            return Discounts().SelectMany(d => d.Lines.OfType<ISettleSaleReturnToSaleEventLine>()).Where(l => saleEventIds.Contains(l.SaleEventId)).Sum(l => l.Amount.Value);
        }

        public decimal? GetSaleEventDiscountAmountForeign(IEnumerable<int> saleEventIds)
        {
            // Uses the same lines as the local-currency sum, adding their foreign-currency amounts
            // instead.
            return Discounts().SelectMany(d => d.Lines.OfType<ISettleSaleReturnToSaleEventLine>()).Where(l => saleEventIds.Contains(l.SaleEventId)).Sum(l => l.AmountForeign);
        }

        public decimal? GetSaleOrderDiscountAmount(IEnumerable<int> saleOrderIds)
        {
            // Mirrors the sale event sum for lines settled against sale orders, matched on the
            // order id.
            return Discounts().SelectMany(d => d.Lines.OfType<ISettleSaleReturnToSaleOrderLine>()).Where(l => saleOrderIds.Contains(l.SaleOrderId)).Sum(l => l.Amount.Value);
        }

        public decimal? GetSaleOrderDiscountAmountForeign(IEnumerable<int> saleOrderIds)
        {
            return Discounts().SelectMany(d => d.Lines.OfType<ISettleSaleReturnToSaleOrderLine>()).Where(l => saleOrderIds.Contains(l.SaleOrderId)).Sum(l => l.AmountForeign);
        }

        /// <summary>Settlements of credits that are discounts given.</summary>
        private IEnumerable<SettleSaleReturn> Discounts()
        {
            // The discount credits' ids are loaded once into a list, and each settlement is then
            // tested against that list.
            var discounts = _database.Table<SaleEvent>().Where(s => s.CreatedByScreen == (int)API.Core.CreatedByScreen.SaleDiscount).Select(s => s.Id).ToList();
            // A settlement is kept when the sale event it settles is one of these discount
            // credits.
            return _database.Table<SettleSaleReturn>().Where(s => discounts.Contains(s.SaleEventId));
        }

        /// <summary>
        /// Shared by the register queries: every invoice, order and quote, newest first, with ties
        /// on date broken by invoice number descending.
        /// </summary>
        private IEnumerable<ISaleRegisterSummary> Rows(int? cardId)
        {
            var names = _database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // A sale event's open flag decides between open and closed invoice status.
            var rows = _database.Table<SaleEvent>().Select(s => Row(s, "Invoice", s.IsOpen ? SaleRegisterStatus.OpenInvoice : SaleRegisterStatus.ClosedInvoice, names))
                .Concat(_database.Table<SaleOrder>().Select(s => Row(s, "Order", SaleRegisterStatus.Order, names)))
                .Concat(_database.Table<SaleQuote>().Select(s => Row(s, "Quote", SaleRegisterStatus.Quote, names)));
            return rows.Where(r => cardId == null || r.CardId == cardId).OrderByDescending(r => r.Date).ThenByDescending(r => r.InvoiceNumber);
        }

        private static ISaleRegisterSummary Row(Sale sale, string saleType, SaleRegisterStatus status, IDictionary<int, string> names)
        {
            string name;
            // Quotes always show a zero balance due, because the status is checked rather than the
            // record's own balance. A missing card leaves the customer name null.
            return new SaleRegisterSummary
            {
                Id = sale.Id,
                Uid = sale.Uid,
                SaleType = saleType,
                Status = status,
                CreatedByScreen = sale.CreatedByScreen,
                ForeignCurrencyId = sale.ForeignCurrencyId,
                InvoiceNumber = sale.InvoiceNumber,
                Date = sale.DateOccurred,
                CardId = sale.CardId,
                CustomerName = sale.CardId != null && names.TryGetValue(sale.CardId.Value, out name) ? name : null,
                CustomerPO = sale.CustomerPO,
                Amount = sale.TotalAmount,
                BalanceDue = status != SaleRegisterStatus.Quote ? sale.BalanceDue : 0,
                Memo = sale.Memo
            };
        }
    }
}
