/*
 * Builds the purchases register and the discount totals for purchases. Rows turns every stored
 * bill, order and quote into one summary shape through Row, taking supplier names and currency
 * codes from dictionaries loaded once per call. The public register methods filter that combined
 * list by supplier, type, date or balance. The discount methods sum the settlement lines of the
 * debits picked out by Discounts that point at given bills or orders, in local or foreign
 * currency.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Purchases register rows: the stored bills, orders and quotes of one supplier or of all,
    /// newest first, with the supplier's name.
    /// </summary>
    public class PresentationPurchasesService : IPresentationPurchasesService
    {
        private readonly CompanyFileDatabase _database;

        public PresentationPurchasesService(CompanyFileDatabase database)
        {
            _database = database;
        }

        public IEnumerable<IPurchaseRegisterSummary> GetAllPurchaseRegisterSummary(int? cardId, DateTime? fromDate, DateTime toDate)
        {
            // Both ends are inclusive. A null fromDate means no lower bound, while toDate is
            // always applied.
            return Rows(cardId).Where(r => (fromDate == null || r.Date >= fromDate.Value) && r.Date <= toDate).ToList();
        }

        /// <summary>Returns and debits (bills with a negative total) not yet settled, whatever their date.</summary>
        public IEnumerable<IPurchaseRegisterSummary> GetPurchaseReturnsSummary(int? cardId)
        {
            // Example: a bill of -50 with 20 still due is listed; one of -50 fully settled, or a
            // bill of +50, is not.
            return Rows(cardId).Where(r => r.PurchaseType == PurchaseRegisterType.Bill && r.Amount < 0 && r.BalanceDue != 0).ToList();
        }

        public IEnumerable<IPurchaseRegisterSummary> GetPurchaseOrderAndQuoteSummary(int cardId, DateTime? fromDate, DateTime? toDate)
        {
            // Bills are excluded, leaving orders and quotes; either date may be null to leave that
            // end open.
            return Rows(cardId).Where(r => r.PurchaseType != PurchaseRegisterType.Bill && (fromDate == null || r.Date >= fromDate.Value) && (toDate == null || r.Date <= toDate.Value)).ToList();
        }

        public decimal? GetPurchaseEventDiscountAmount(IEnumerable<int> purchaseEventIds)
        {
            // Sums the local amounts of settlement lines that apply a discount debit to the given
            // bills. With no matching lines the result is 0, not null.
            return Discounts().SelectMany(s => s.Lines.OfType<SettlePurchaseReturnToPurchaseEventLine>()).Where(l => purchaseEventIds.Contains(l.PurchaseEventId)).Sum(l => l.Amount.Value);
        }

        public decimal? GetPurchaseEventDiscountAmountForeign(IEnumerable<int> purchaseEventIds)
        {
            // Same lines as above, summing the foreign amounts instead.
            return Discounts().SelectMany(s => s.Lines.OfType<SettlePurchaseReturnToPurchaseEventLine>()).Where(l => purchaseEventIds.Contains(l.PurchaseEventId)).Sum(l => l.AmountForeign);
        }

        public decimal? GetPurchaseOrderDiscountAmount(IEnumerable<int> purchaseOrderIds)
        {
            return Discounts().SelectMany(s => s.Lines.OfType<SettlePurchaseReturnToPurchaseOrderLine>()).Where(l => purchaseOrderIds.Contains(l.PurchaseOrderId)).Sum(l => l.Amount.Value);
        }

        public decimal? GetPurchaseOrderDiscountAmountForeign(IEnumerable<int> purchaseOrderIds)
        {
            return Discounts().SelectMany(s => s.Lines.OfType<SettlePurchaseReturnToPurchaseOrderLine>()).Where(l => purchaseOrderIds.Contains(l.PurchaseOrderId)).Sum(l => l.AmountForeign);
        }

        /// <summary>Settlements of debits whose lines all go to the discounts account.</summary>
        private IEnumerable<SettlePurchaseReturn> Discounts()
        {
            // The discounts account comes from the default account settings; with no such setting
            // the id is null.
            var discounts = _database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == VALNEVIK.Huxley.API.Core.DefaultAccountSettingType.DiscountsReceived)?.AccountId;
            // A purchase counts as a discount debit only when it has lines and every line posts to
            // that account, so a purchase that mixes accounts is left out.
            var debits = _database.Table<PurchaseEvent>().Where(p => p.Lines.Any() && p.Lines.All(l => l.AccountId == discounts)).Select(p => p.Id).ToList();
            return _database.Table<SettlePurchaseReturn>().Where(s => debits.Contains(s.PurchaseEventId));
        }

        private IEnumerable<IPurchaseRegisterSummary> Rows(int? cardId)
        {
            // Loaded once per call so Row can fill in names and codes without a query per
            // purchase. ToDictionary throws if an id repeats.
            var names = _database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            var currencies = _database.Table<Currency>().ToDictionary(c => c.Id, c => c.Code);
            // An order counts as received in full only with the Received status; every other
            // order, like every quote, shows as Open.
            var rows = _database.Table<PurchaseEvent>().Select(p => Row(p, PurchaseRegisterType.Bill, p.IsOpen ? PurchaseRegisterStatus.Open : PurchaseRegisterStatus.Closed, names, currencies))
                .Concat(_database.Table<PurchaseOrder>().Select(p => Row(p, PurchaseRegisterType.Order, p.Status == VALNEVIK.Huxley.API.Enums.PurchaseOrderStatus.Received ? PurchaseRegisterStatus.ReceivedInFull : PurchaseRegisterStatus.Open, names, currencies)))
                .Concat(_database.Table<PurchaseQuote>().Select(p => Row(p, PurchaseRegisterType.Quote, PurchaseRegisterStatus.Open, names, currencies)));
            // Newest first; rows with the same date are ordered by purchase number, also
            // descending.
            return rows.Where(r => cardId == null || r.CardId == cardId).OrderByDescending(r => r.Date).ThenByDescending(r => r.PurchaseNumber);
        }

        /// <summary>
        /// Fills one register row. A card or currency id absent from the dictionaries yields a null
        /// name or code rather than an error, and quotes always show 0 due.
        /// </summary>
        private static IPurchaseRegisterSummary Row(Purchase purchase, PurchaseRegisterType type, PurchaseRegisterStatus status, IDictionary<int, string> names, IDictionary<int, string> currencies)
        {
            string name, code;
            return new PurchaseRegisterSummary
            {
                Id = purchase.Id,
                Uid = purchase.Uid,
                PurchaseType = type,
                Status = status,
                CreatedByScreen = purchase.CreatedByScreen,
                ForeignCurrencyCode = purchase.ForeignCurrencyId != null && currencies.TryGetValue(purchase.ForeignCurrencyId.Value, out code) ? code : null,
                PurchaseNumber = purchase.PurchaseNumber,
                SupplierInvoiceNumber = purchase.SupplierInvoiceNumber,
                Date = purchase.DateOccurred,
                CardId = purchase.CardId,
                SupplierName = purchase.CardId != null && names.TryGetValue(purchase.CardId.Value, out name) ? name : null,
                Amount = purchase.TotalAmount,
                BalanceDue = type != PurchaseRegisterType.Quote ? purchase.BalanceDue : 0,
                Memo = purchase.Memo
            };
        }

        public IBuildOrBuySummary GetBuildOrBuySummary(int itemId, int locationId, decimal quantity)
        {
            // Echoes the request values without reading the database.
            return new BuildOrBuySummary { ItemId = itemId, LocationId = locationId, Quantity = quantity };
        }
    }
}
