/*
 * Serves the pay liabilities screen. The Get methods pair a payment (stored, a reversal or new)
 * with liability summaries: the unpaid ones for a new payment, and otherwise the ones rebuilt by
 * Paid from the payment's own lines. Fill adds the rules and the account balance.
 * ProcessContainerObject raises SetContainerContents to get the screen's payment and rows,
 * validates them, turns each row into a line through Line, saves, and then rebuilds the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.PayrollAU;
using VALNEVIK.Huxley.API.Enums.Payroll;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.Utilities.Eventing;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The pay liabilities screen's session: reads the liabilities recorded pays accrued and no
    /// payment has paid, and saves the payment the screen puts in the container, with a line for
    /// each liability chosen made from the pays that accrued it.
    /// </summary>
    public class PayLiabilitiesContext : UIContext, IPayLiabilitiesContext
    {
        /// <summary>
        /// The container last built by Fill. SetupAccountPropertiesById changes it in place, and
        /// ResetContainer clears it.
        /// </summary>
        private PayLiabilitiesContainer _container;

        public PayLiabilitiesContext(IUIContext session) : base(session)
        {
        }

        public event Action<IUISetContainerContextsArgs> SetContainerContents;
        public event Action<NotificationArgs> ProcessContainerSuccess;
        public event Action<IUIProcessValidationMessageArgs> ProcessValidationMessages;

        public int? UpdatedId { get; private set; }

        /// <summary>
        /// A new service over the same database on every access.
        /// </summary>
        private PayLiabilityEventService Liabilities => new PayLiabilityEventService(Database);

        public IPayLiabilitiesContainer GetContainerObject()
        {
            return _container;
        }

        public IPayLiabilitiesContainer GetContainerObject(int payLiabilityId)
        {
            var payment = Liabilities.GetItemById(payLiabilityId);
            return payment == null ? null : _container = Fill(payment, Paid(payment));
        }

        public IPayLiabilitiesContainer GetReversalContainerObjectById(int payLiabilityId)
        {
            var payment = Liabilities.GetItemById(payLiabilityId);
            // The summaries come from the original payment's lines, not from the reversal, so the
            // screen lists what is being reversed.
            return payment == null ? null : _container = Fill(Liabilities.GetReversal(payment), Paid(payment));
        }

        public IPayLiabilitiesContainer GetNewContainerObject()
        {
            // A new payment lists every liability that is not yet paid, for the user to tick.
            return _container = Fill(Liabilities.GetNewItem(), Liabilities.GetUnpaidLiabilities().Cast<IPayLiabilitySummary>().ToList());
        }

        /// <summary>What the rules say of the payment: whether its date is open to changes, and its number.</summary>
        public void InjectBusinessRules(IPayLiabilitiesContainer container)
        {
            // The cast requires the concrete PayLiabilitiesContainer. Any other implementation
            // throws InvalidCastException.
            var filled = (PayLiabilitiesContainer)container;
            filled.IsFinanciallyEditable = Liabilities.IsFinanciallyEditable(container.PayLiabilityEvent);
            // With an account the number is that account's next cheque number. Without one it
            // falls back to the reversal sequence.
            filled.NextEventId = container.PayLiabilityEvent.AccountId.HasValue ? Liabilities.GetNextEventId(container.PayLiabilityEvent.AccountId.Value) : Liabilities.GetNextReversalEventId();
        }

        /// <summary>The balance and next cheque number of the account paid from.</summary>
        public void SetupAccountPropertiesById(int accountId)
        {
            var account = Database.FindById<Account>(accountId);
            // Does nothing when no container is loaded or the account does not exist, so the
            // account can be set before a container is.
            if (_container == null || account == null)
            {
                return;
            }
            _container.AccountBalance = new AccountBalance { AccountId = accountId, CurrentBalance = account.CurrentBalance };
            _container.NextEventId = Liabilities.GetNextEventId(accountId);
        }

        /// <summary>How many of the pays listed have been deleted since.</summary>
        public int IsLinesToEventDeleted(IList<int> employeePaymentIds)
        {
            // Ids are counted once each. For [3, 3, 7] with pay 3 deleted, the result is 1.
            return employeePaymentIds.Distinct().Count(id => Database.FindById<EmployeePaymentEvent>(id) == null);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        /// <summary>Has the screen put its payment and the liabilities chosen in a container, stops at errors, lets listeners refuse warnings, makes the lines and saves the payment.</summary>
        public SaveResult ProcessContainerObject()
        {
            var container = new PayLiabilitiesContainer();
            var args = new SetContainerContentsArgs(container);
            SetContainerContents?.Invoke(args);
            // Errors throw with only the error results. Warnings ask the listeners, and Proceed
            // starts as true, so the save goes ahead unless a listener turns it off.
            if (args.ValidationResults.Any(r => r.Severity == Severity.Error))
            {
                throw new HuxleyUIValidationException(args.ValidationResults.Where(r => r.Severity == Severity.Error).ToList());
            }
            if (args.ValidationResults.Any())
            {
                var messages = new ProcessValidationMessageArgs(args.ValidationResults) { Proceed = true };
                ProcessValidationMessages?.Invoke(messages);
                if (!messages.Proceed)
                {
                    return new SaveResult { SaveSuccess = false };
                }
            }
            var payment = container.PayLiabilityEvent;
            if (payment == null)
            {
                return new SaveResult { SaveSuccess = false };
            }
            var service = Liabilities;
            // Each chosen row is appended to the lines the screen already put on the payment,
            // before the payment is inserted or updated.
            foreach (var row in container.RowList ?? new List<PayLiabilitiesContainerRow>())
            {
                payment.Lines.Add(Line(service, row));
            }
            payment = payment.IsNew ? service.InsertItem(payment) : service.UpdateItem(payment);
            // UpdatedId is set only by a successful save, and the new container is then rebuilt
            // from the saved payment.
            UpdatedId = payment.Id;
            _container = Fill(payment, Paid(payment));
            ProcessContainerSuccess?.Invoke(new NotificationArgs(true));
            return new SaveResult { SavedObject = payment };
        }

        private IPayLiabilityEventLineBase Line(PayLiabilityEventService service, PayLiabilitiesContainerRow row)
        {
            // Duplicate pay ids are removed, and pays that no longer exist are dropped before the
            // line is built.
            var payments = row.ListOfEmployeePaymentsId.Distinct().Select(id => (IEmployeePaymentEvent)Database.FindById<EmployeePaymentEvent>(id)).Where(p => p != null).ToList();
            switch (row.LiabilityType)
            {
                case PayLiabilityType.Deduction: return service.GetNewDeductionLine(payments, row.PayrollCategoryId);
                case PayLiabilityType.Expense: return service.GetNewExpenseLine(payments, row.PayrollCategoryId);
                case PayLiabilityType.Tax: return service.GetNewTaxLine(payments, row.PayrollCategoryId);
                // Every type not named above, Superannuation included, becomes a superannuation
                // line, the only kind that also takes the row's CardId.
                default: return service.GetNewSuperannuationExpenseLine(payments, row.PayrollCategoryId, row.CardId);
            }
        }

        /// <summary>The liabilities a saved payment paid, as rows of the pays that accrued them.</summary>
        private List<IPayLiabilitySummary> Paid(IPayLiabilityEvent payment)
        {
            // One summary for each pair of a line and a pay id, so a line built from three pays
            // gives three rows, all ticked.
            return payment.Lines.SelectMany(l => l.EmployeePaymentEventIds.Select(id => (IPayLiabilitySummary)new PayLiabilitySummary
            {
                Id = id,
                PayrollCategoryId = l.PayrollCategoryId,
                PayrollCategoryName = Database.FindById<PayrollCategory>(l.PayrollCategoryId)?.Name,
                CardId = (l as IPayLiabilityEventSuperannuationLine)?.CardId ?? Database.FindById<EmployeePaymentEvent>(id)?.EmployeeId ?? 0,
                EmployeeName = Database.FindById<Card>((l as IPayLiabilityEventSuperannuationLine)?.CardId ?? Database.FindById<EmployeePaymentEvent>(id)?.EmployeeId ?? 0)?.Name,
                Amount = Database.FindById<EmployeePaymentEvent>(id)?.Lines.Where(x => x.PayrollCategoryId == l.PayrollCategoryId).Sum(x => x.Amount) ?? 0,
                LiabilityType = l is IPayLiabilityEventDeductionLine ? PayLiabilityType.Deduction : l is IPayLiabilityEventExpenseLine ? PayLiabilityType.Expense : l is IPayLiabilityEventTaxLine ? PayLiabilityType.Tax : PayLiabilityType.Superannuation,
                DateOccurred = Database.FindById<EmployeePaymentEvent>(id)?.PaymentDate ?? payment.DateOccurred,
                Checked = true,
            })).ToList();
        }

        private PayLiabilitiesContainer Fill(IPayLiabilityEvent payment, List<IPayLiabilitySummary> summaries)
        {
            var container = new PayLiabilitiesContainer { PayLiabilityEvent = payment, PayLiabilitySummaryList = summaries, CardEntity = payment.CardId.HasValue ? Database.Copy(Database.FindById<Card>(payment.CardId.Value)) : null };
            // The editing flag and the next number are worked out before the balance is filled,
            // both from the payment held in the container.
            InjectBusinessRules(container);
            // A payment with no account leaves AccountBalance null. So does an account id that is
            // not found.
            if (payment.AccountId.HasValue)
            {
                var account = Database.FindById<Account>(payment.AccountId.Value);
                container.AccountBalance = account == null ? null : new AccountBalance { AccountId = account.Id, CurrentBalance = account.CurrentBalance };
            }
            return container;
        }
    }
}
