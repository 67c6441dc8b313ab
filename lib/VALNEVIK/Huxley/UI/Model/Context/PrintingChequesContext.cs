/*
 * Builds the cheque print list for one account, and later marks the ticked cheques printed.
 * GetPrintingChequeSummaries filters spend money payments, bill payments and cheque pays with one
 * shared range test, then merges them into summaries. It also adds the cheque form last used and
 * which payments can be drilled into. ProcessContainerObject raises SetContainerContents so the
 * screen fills a fresh container, then sorts the ticked rows into pays, bill payments and the
 * remaining spend money payments and flags each one printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The cheque printing screens' session: lists the spend money payments, the bill payments and the pays by cheque drawn on an account
    /// whose cheques can be printed, and, once printed, marks the ticked ones printed and keeps
    /// the cheque form chosen.
    /// </summary>
    public class PrintingChequesContext : UIContext, IUIContainerProcessContext
    {
        public PrintingChequesContext(IUIContext context) : base(context)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        /// <summary>
        /// CreateService is called on every read of this property.
        /// </summary>
        private IIntCashPaymentEventService Payments => CreateService<IIntCashPaymentEventService>();

        /// <summary>The payments, bill payments and pays by cheque from the account with a number and date in the ranges, of the kind asked for, unprinted ones only when asked; oldest first.</summary>
        public IPrintingChequesContainer GetPrintingChequeSummaries(int? accountId, string fromId, string toId, ChequeTypeFilter chequeType, DateTime? fromDate, DateTime? toDate, bool unprintedOnly)
        {
            // Numbers are ranged and ordered by their value (9 comes before 10), other numbers by their text.
            int Order(string eventId, string bound) => long.TryParse(eventId, out var number) && long.TryParse(bound, out var limit) ? number.CompareTo(limit) : string.Compare(eventId, bound, StringComparison.OrdinalIgnoreCase);
            // The same ordering sorts ids within a date, so "9" sorts before "10", while "A10" and
            // "a9" compare as text ignoring case and "A10" comes first.
            var byNumber = Comparer<string>.Create(Order);
            // Empty bounds and null dates leave that side open. fromDate is cut to its day, but
            // toDate is compared with its time as given.
            bool Asked(string eventId, DateTime date, bool printed) => (string.IsNullOrEmpty(fromId) || Order(eventId, fromId) >= 0)
                && (string.IsNullOrEmpty(toId) || Order(eventId, toId) <= 0)
                && (fromDate == null || date >= fromDate.Value.Date)
                && (toDate == null || date <= toDate.Value)
                && (!unprintedOnly || !printed);
            // Kinds not asked for become empty lists, so the Concat calls and the ToDictionary
            // over payments below still run on every filter.
            var payments = chequeType == ChequeTypeFilter.All || chequeType == ChequeTypeFilter.SpendMoney
                ? Database.Table<CashPayment>().Where(p => p.AccountId == accountId && Asked(p.EventId, p.DateOccurred, p.ChequeAlreadyPrinted))
                    .OrderBy(p => p.DateOccurred).ThenBy(p => p.EventId, byNumber).ToList()
                : new List<CashPayment>();
            var bills = chequeType == ChequeTypeFilter.All || chequeType == ChequeTypeFilter.PayBills
                ? Database.Table<PayBillEvent>().Where(p => p.AccountId == accountId && Asked(p.EventId, p.DateOccurred, p.ChequeAlreadyPrinted))
                    .OrderBy(p => p.DateOccurred).ThenBy(p => p.EventId, byNumber).ToList()
                : new List<PayBillEvent>();
            // Pays are also limited to those paid by cheque, and they are dated and filtered by
            // PaymentDate rather than DateOccurred.
            var pays = chequeType == ChequeTypeFilter.All || chequeType == ChequeTypeFilter.Paycheque
                ? Database.Table<EmployeePaymentEvent>().Where(p => p.PaymentMethod == PaymentMethodEmployee.Cheque && p.AccountId == accountId && Asked(p.EventId, p.PaymentDate, p.ChequeAlreadyPrinted))
                    .OrderBy(p => p.PaymentDate).ThenBy(p => p.EventId, byNumber).ToList()
                : new List<EmployeePaymentEvent>();
            var cards = Database.Table<Card>();
            // Spend money rows come first, then bill payments, then pays, each kept in its own
            // date and number order. Only spend money payments get a DrillDownStateList entry, and
            // ToDictionary would throw if two of them shared an Id.
            return new PrintingChequesContainer
            {
                PrintingCheques = payments.Select(p => (IPrintingChequeSummary)new PrintingChequeSummary
                {
                    // For payments and bills, Payee falls back to the memo when no card has the
                    // id. Pays look up their card by EmployeeId with no fallback, so their Payee
                    // may be null. IsPaycheque marks pays for ProcessContainerObject.
                    Id = p.Id,
                    EventId = p.EventId,
                    Date = p.DateOccurred,
                    Payee = PayeeOf(cards.FirstOrDefault(c => c.Id == p.CardId)) ?? p.Memo,
                    Amount = p.PaidAmount,
                    Memo = p.Memo,
                    ChequeAlreadyPrinted = p.ChequeAlreadyPrinted
                }).Concat(bills.Select(p => new PrintingChequeSummary
                {
                    Id = p.Id,
                    EventId = p.EventId,
                    Date = p.DateOccurred,
                    Payee = PayeeOf(cards.FirstOrDefault(c => c.Id == p.CardId)) ?? p.Memo,
                    Amount = p.Amount.Value,
                    Memo = p.Memo,
                    ChequeAlreadyPrinted = p.ChequeAlreadyPrinted
                })).Concat(pays.Select(p => new PrintingChequeSummary
                {
                    Id = p.Id,
                    EventId = p.EventId,
                    Date = p.PaymentDate,
                    Payee = PayeeOf(cards.FirstOrDefault(c => c.Id == p.EmployeeId)),
                    Amount = p.Amount,
                    Memo = p.Memo,
                    ChequeAlreadyPrinted = p.ChequeAlreadyPrinted,
                    IsPaycheque = true
                })).ToList(),
                FormName = CreateService<ICompanyDefaultFormContainerService>().GetStoredLastUsedFormsValue(CompanyDefaultFormType.Cheque),
                DrillDownStateList = payments.ToDictionary(p => p.Id, p => Payments.IsFinanciallyEditable(p))
            };
        }

        private static string PayeeOf(Card card)
        {
            // Individuals show Name2 then Name, trimmed so a null part leaves no stray space:
            // Name2 null with Name "Lee" gives "Lee". Others show CompanyName, or Name when that
            // is empty.
            return card == null ? null : card.IsIndividual ? (card.Name2 + " " + card.Name).Trim() : string.IsNullOrEmpty(card.CompanyName) ? card.Name : card.CompanyName;
        }

        /// <summary>
        /// The context keeps no container between calls, so there is nothing to clear.
        /// </summary>
        public void ResetContainer()
        {
        }

        /// <summary>Has the screens fill the container, stops at errors, then marks the ticked cheques printed and keeps the form chosen for cheques.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new PrintingChequesContainer();
            var args = new SetContainerContentsArgs(container);
            // Handlers fill the container and add validation results. With no handler the
            // container stays empty and nothing is marked.
            SetContainerContents?.Invoke(args);
            // Only errors stop the process here, before any row is changed; warnings are ignored.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            // Rows are keyed by IsPaycheque. A summary of another type falls under false, and a
            // key with no rows gives an empty sequence.
            var cheques = (container.PrintingCheques ?? Enumerable.Empty<IPrintingChequeSummary>()).ToLookup(c => (c as PrintingChequeSummary)?.IsPaycheque == true);
            // Business events share one run of ids, so a bill payment's id names it alone.
            var bills = Database.Table<PayBillEvent>().Where(p => cheques[false].Any(c => c.Id == p.Id)).ToList();
            // Non-paycheque rows that matched no bill payment are taken to be spend money
            // payments. They are marked through the payment service, with ids and event ids passed
            // in step.
            var spent = cheques[false].Where(c => bills.All(p => p.Id != c.Id)).ToList();
            if (spent.Any())
            {
                Payments.UpdateChequeAlreadyPrinted(spent.Select(c => c.Id).ToArray(), spent.Select(c => c.EventId).ToArray());
            }
            var pays = Database.Table<EmployeePaymentEvent>().Where(p => cheques[true].Any(c => c.Id == p.Id)).ToList();
            // Pays and bills are flagged on the loaded rows, and the single Save below writes
            // both. Save is skipped when neither kind matched.
            pays.ForEach(p => p.ChequeAlreadyPrinted = true);
            bills.ForEach(p => p.ChequeAlreadyPrinted = true);
            if (pays.Any() || bills.Any())
            {
                Database.Save();
            }
            // The chosen form is kept only when the screen asked for it and named one.
            if (container.IsSaveFormTemplate && !string.IsNullOrEmpty(container.FormName))
            {
                CreateService<ICompanyDefaultFormContainerService>().SetStoredLastUsedFormsValue(CompanyDefaultFormType.Cheque, container.FormName);
            }
            // Success is raised only after all the marks are written.
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = container };
        }
    }
}
