/*
 * Replaces the purchase load with the list of bills, orders and quotes marked for e-mail, filtered
 * by whether they have item lines. The chosen type is kept in the session store and defaults to
 * Both. SaveContainer sets the sent purchases' DocumentAction to None before the base save runs.
 * Purchases, GetDocumentAction and SetDocumentAction bridge the three purchase types, since each
 * type holds its own DocumentAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the purchases e-mailing screen: the bills, orders and quotes marked to be
    /// e-mailed (of item layout, service layout or both), with their supplier's card addresses;
    /// saving marks the ones sent as sent. The layout last asked for is kept for the session.
    /// </summary>
    public class PrintPurchasesEmailContext : PrintPurchasesContext
    {
        public PrintPurchasesEmailContext(IUIContext session) : base(session)
        {
        }

        public override bool IsEmailContext => true;

        public override IPrintPurchasesContainer GetPrintPurchasesContainer(IPurchaseSummaryFilter printFilter, IPurchaseSummaryFilter emailFilter)
        {
            // The type is stored only when the filter names one; otherwise the stored type, or
            // Both, is reported.
            if (emailFilter.PurchaseType != null)
            {
                SessionStore.SetInt(StoreKeys.PrintPurchasesEmailType, (int)emailFilter.PurchaseType.Value);
            }
            ResetCachedObjects();
            return new PrintPurchasesContainer
            {
                CurrentEmailPurchaseType = (PurchaseType)SessionStore.GetInt(StoreKeys.PrintPurchasesEmailType, (int)PurchaseType.Both),
                EmailSummaryForPurchaseOrders = emailFilter.PurchaseType == null ? new List<IPrintPurchasesEmailSummary>() : ToEmail(emailFilter.PurchaseType.Value).ToList()
            };
        }

        protected override object SaveContainer(IPrintPurchasesContainer container)
        {
            // Rows are cleared only for a SendEmail save that carries a list.
            if (container.CurrentDocumentAction == DocumentAction.SendEmail && container.EmailSummaryForPurchaseOrders != null)
            {
                foreach (var sent in container.EmailSummaryForPurchaseOrders)
                {
                    // Each summary is looked up in the table of its recorded Type; summaries whose
                    // row no longer exists are skipped.
                    var purchase = Purchases(sent.Type).FirstOrDefault(p => p.Id == sent.Id);
                    if (purchase != null)
                    {
                        SetDocumentAction(purchase, DocumentAction.None);
                    }
                }
                Database.Save();
            }
            // The base save still runs after the e-mail handling, whatever the action.
            return base.SaveContainer(container);
        }

        /// <summary>The purchases to be e-mailed: those with item lines, those without, or both.</summary>
        private IEnumerable<IPrintPurchasesEmailSummary> ToEmail(PurchaseType layout)
        {
            // Bills come first, then orders, then quotes; each group is sorted by date and then by
            // number.
            var sources = new[] { PrintSource.Invoice, PrintSource.Order, PrintSource.Quote };
            foreach (var source in sources)
            {
                // Requires the Email action and a supplier card.
                foreach (var purchase in Purchases(source).Where(p => GetDocumentAction(p) == DocumentAction.Email && p.CardId != null).OrderBy(p => p.DateOccurred).ThenBy(p => p.PurchaseNumber).ToList())
                {
                    // A purchase counts as item layout when any line has an ItemId. For example,
                    // with Item chosen, a purchase of service lines only is skipped; Both keeps
                    // everything.
                    var hasItems = purchase.Lines.Any(l => l.ItemId.HasValue);
                    if ((layout == PurchaseType.Item && !hasItems) || (layout == PurchaseType.Service && hasItems))
                    {
                        continue;
                    }
                    // A purchase whose card row is missing stops the enumeration with an
                    // exception.
                    var card = Database.Table<Card>().First(c => c.Id == purchase.CardId);
                    Func<int, string> email = location => card.Addresses.TryGetValue(location, out var address) ? address?.Email : null;
                    yield return new PrintPurchasesEmailSummary
                    {
                        Id = purchase.Id,
                        CardId = card.Id,
                        Uid = purchase.Uid,
                        Type = source,
                        PurchaseNumber = purchase.PurchaseNumber,
                        Date = purchase.DateOccurred,
                        SupplierName = card.Name,
                        Amount = purchase.TotalAmount,
                        EmailAddress1 = email(1),
                        EmailAddress2 = email(2),
                        EmailAddress3 = email(3),
                        EmailAddress4 = email(4),
                        EmailAddress5 = email(5)
                    };
                }
            }
        }

        private IEnumerable<Purchase> Purchases(PrintSource source)
        {
            // Order and Quote map to their own tables; every other source reads the bills.
            return source == PrintSource.Order ? Database.Table<PurchaseOrder>() : source == PrintSource.Quote ? (IEnumerable<Purchase>)Database.Table<PurchaseQuote>() : Database.Table<PurchaseEvent>();
        }

        private static DocumentAction GetDocumentAction(Purchase purchase)
        {
            // Tries a bill, then an order, and otherwise casts to a quote, so any other Purchase
            // type throws.
            return (purchase as PurchaseEvent)?.DocumentAction ?? (purchase as PurchaseOrder)?.DocumentAction ?? ((PurchaseQuote)purchase).DocumentAction;
        }

        private static void SetDocumentAction(Purchase purchase, DocumentAction action)
        {
            // Only the assignment for the row's actual type takes effect.
            if (purchase is PurchaseEvent bill) bill.DocumentAction = action;
            if (purchase is PurchaseOrder order) order.DocumentAction = action;
            if (purchase is PurchaseQuote quote) quote.DocumentAction = action;
        }
    }
}
