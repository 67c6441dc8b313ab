/*
 * Lists the money received that is waiting to be printed or e-mailed. Receipts merges the
 * CashReceipt rows with each ReceivePaymentEvent projected as a receipt. GetPrintReceiptContainer
 * builds both lists from that merge and remembers the print form. SaveContainer either marks the
 * e-mailed ids done, or prints the ticked receipts and then marks them done. MarkDone updates both
 * tables by id, because a projected payment is a new object whose changes are never stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.RF.API.Core.ViewModels;
using VALNEVIK.Huxley.RF.API.FormTemplates;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The session of the receipt printing and e-mailing screens: the money received (Receive Money's
    /// receipts and Receive Payment's payments) that is marked to be printed or e-mailed, dated in the
    /// period asked for. Printing or e-mailing the ticked receipts marks them done.
    /// </summary>
    public class PrintReceiptContext : ContainerProcessContext<IPrintReceiptContainer>
    {
        /// <summary>
        /// Taken from the last load's print filter; when it is null, printing uses Receipt.
        /// </summary>
        private string _formTemplateName;

        public PrintReceiptContext(IUIContext session) : base(session)
        {
            Container = new PrintReceiptContainer();
        }

        /// <summary>Set for the printing tab's session, clear for the e-mail tab's.</summary>
        public bool IsPrintReceiptContext { get; set; } = true;

        /// <summary>Reads the cards and other cached rows again, so addresses changed elsewhere are used.</summary>
        public void ResetCachedObjects()
        {
            RefreshCache();
        }

        public IPrintReceiptContainer GetPrintReceiptContainer(IReceiptSummaryFilter printFilter, IReceiptSummaryFilter emailFilter)
        {
            // Set even when the filter names no form, so a later save then falls back to Receipt.
            _formTemplateName = printFilter.FormTemplateName;
            // One name lookup serves both lists.
            var names = Database.Table<Card>().ToDictionary(c => c.Id, c => c.Name);
            // The screens list the container answered; the one saved starts with nothing to print.
            Container = new PrintReceiptContainer();
            // The screens list this container, while the saved Container starts empty.
            return new PrintReceiptContainer
            {
                EmailSummaryList = EmailSummaries(emailFilter, names).ToList(),
                PrintSummaryList = Receipts()
                    .Where(r => r.ReceiptStatus == DocumentAction.Print && r.DateOccurred.Date >= printFilter.FromDate.Date && r.DateOccurred.Date <= printFilter.ToDate.Date)
                    .OrderBy(r => r.DateOccurred)
                    .Select(r => (IPrintReceiptsSummary)new PrintReceiptsSummary
                    {
                        // Print rows need no card and are sorted by date only.
                        Id = r.Id,
                        ReceiptNumber = r.EventId,
                        Date = r.DateOccurred,
                        Payer = r.CardId != null && names.TryGetValue(r.CardId.Value, out var name) ? name : null,
                        Amount = r.ReceivedAmount
                    }).ToList()
            };
        }

        private IEnumerable<IPrintReceiptsEmailSummary> EmailSummaries(IReceiptSummaryFilter filter, IDictionary<int, string> names)
        {
            // The payment methods are read once for all receipts.
            var methods = Database.Table<PaymentMethod>();
            // Only receipts with a card are e-mailed, and the dates are compared inclusively by
            // their date part.
            foreach (var receipt in Receipts().Where(r => r.ReceiptStatus == DocumentAction.Email && r.CardId != null && r.DateOccurred.Date >= filter.FromDate.Date && r.DateOccurred.Date <= filter.ToDate.Date))
            {
                // A receipt whose card row is missing stops the enumeration with an exception.
                var card = Database.Table<Card>().First(c => c.Id == receipt.CardId);
                // Receipts without banking details, or with an unknown method, get no method type
                // and so are classed Other.
                var method = methods.FirstOrDefault(m => m.Id == receipt.PaymentBankingDetails?.PaymentMethodId)?.MethodType;
                Func<int, string> email = location => card.Addresses.TryGetValue(location, out var address) ? address?.Email : null;
                yield return new PrintReceiptsEmailSummary
                {
                    Id = receipt.Id,
                    CardId = card.Id,
                    Uid = receipt.UID,
                    ReceiptNumber = receipt.EventId,
                    ReceiptType = method == PaymentType.CreditCard ? PrintingReceiptType.CreditCard : method == PaymentType.Debit ? PrintingReceiptType.Eftpos : PrintingReceiptType.Other,
                    Payor = names[card.Id],
                    Amount = receipt.ReceivedAmount,
                    EmailAddress1 = email(1),
                    EmailAddress2 = email(2),
                    EmailAddress3 = email(3),
                    EmailAddress4 = email(4),
                    EmailAddress5 = email(5)
                };
            }
        }

        /// <summary>The Receive Money receipts, and each Receive Payment payment read as one.</summary>
        private IEnumerable<CashReceipt> Receipts()
        {
            // A payment's Amount is read through Value, and its TransactionUID becomes UID. These
            // rows are new objects, so setting their status here would not persist.
            return Database.Table<CashReceipt>().Concat(Database.Table<ReceivePaymentEvent>().Select(p => new CashReceipt { Id = p.Id, EventId = p.EventId, DateOccurred = p.DateOccurred, CardId = p.CardId, ReceivedAmount = p.Amount.Value, PaymentBankingDetails = p.PaymentBankingDetails, ReceiptStatus = p.ReceiptStatus, UID = p.TransactionUID }));
        }

        /// <summary>The receipts and payments of those ids are no longer waiting to be printed or e-mailed.</summary>
        private void MarkDone(ICollection<int> ids)
        {
            // Both tables are searched because an id may belong to either a receipt or a payment.
            foreach (var receipt in Database.Table<CashReceipt>().Where(r => ids.Contains(r.Id)))
            {
                receipt.ReceiptStatus = DocumentAction.None;
            }
            foreach (var payment in Database.Table<ReceivePaymentEvent>().Where(p => ids.Contains(p.Id)))
            {
                payment.ReceiptStatus = DocumentAction.None;
            }
            Database.Save();
        }

        protected override object SaveContainer(IPrintReceiptContainer container)
        {
            // A Send save returns here and never prints.
            if (container.CurrentDocumentAction == DocumentAction.Send)
            {
                var sent = container.EmailSummaryList.Select(s => s.Id).ToList();
                MarkDone(sent);
                // Replaced with an empty list so that saving again does not resend.
                container.EmailSummaryList = new List<IPrintReceiptsEmailSummary>();
                return sent;
            }
            var printed = container.PrintSummaryList.ToList();
            // Printing and marking happen only for a Print action with something ticked; any other
            // action returns the list untouched.
            if (container.CurrentDocumentAction == DocumentAction.Print && printed.Any())
            {
                // The form falls back to Receipt when the last load named none.
                var form = new FormTemplateDefinition { FormTemplateName = _formTemplateName ?? "Receipt" };
                Printer.Print(Database.FilePath, form, printed.Select(s => new FormPrintingParams(s.Id)).ToList());
                MarkDone(printed.Select(p => p.Id).ToList());
            }
            // The list is emptied whether or not anything printed.
            container.PrintSummaryList = new List<IPrintReceiptsSummary>();
            return printed;
        }
    }
}
