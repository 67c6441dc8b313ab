/*
 * Keeps the pay bills screen's state in one container, built by Fill from a stored payment, a
 * reversal of one, or a new one. The container also carries the payment's account, the next cheque
 * number and a summary of the card's bills. The other methods read the card's purchase events
 * directly from the database to total what is owed and to apply debits to bills. The
 * DefaultAccounts override makes sure the screen always finds every linked account it asks about.
 * Fault notices from decorators are re-raised on this context's own event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>
    /// The pay bills screen's session: loads payments, reversals and new payments with their next
    /// cheque number and the supplier's bills, and settles a supplier's debits against their bills.
    /// The linked accounts the screen reads are listed even when not set (with no account).
    /// </summary>
    public class PayBillContext : UIContext, IPayBillContext
    {
        /// <summary>
        /// The linked account settings the screen reads. Any of these that are missing from the
        /// stored defaults get an empty placeholder in DefaultAccounts.
        /// </summary>
        private static readonly DefaultAccountSettingType[] ScreenSettings =
        {
            DefaultAccountSettingType.PaymentEntriesLastUsedValue, DefaultAccountSettingType.BankAccountElectronicPayments,
            DefaultAccountSettingType.TradeCreditorsAccount, DefaultAccountSettingType.DepositsPaidAccount,
            DefaultAccountSettingType.DiscountsTakenLinkedAccount, DefaultAccountSettingType.FinanceChargesLinkedAccount
        };

        /// <summary>
        /// The container last built by one of the Get methods or Fill. ResetContainer clears it. A
        /// lookup that finds no payment leaves it unchanged.
        /// </summary>
        private IPayBillContainer _container;

        public PayBillContext(IUIContext session) : base(session)
        {
            // Passes on only the inner FaultArgs, and sends this context as the sender, so
            // subscribers see the pay bill context and not the base class.
            OnDecoratorFaulting += (sender, args) => OnDecoratorFault?.Invoke(this, args.FaultArgs);
        }

        public event EventHandler<DecoratorFaultArgs> OnDecoratorFault;

        IEnumerable<IUIDefaultAccount> IUIContext.DefaultAccounts
        {
            get
            {
                var stored = DefaultAccounts.ToList();
                // A setting is added only when no stored default has that SettingType, so one that
                // is already stored is never duplicated.
                foreach (var setting in ScreenSettings.Where(s => stored.All(d => d.SettingType != s)))
                {
                    var missing = new UIDefaultAccount(new DefaultAccount { SettingType = setting });
                    // The placeholder is bound to this context just as the stored defaults are,
                    // before it is handed to the screen.
                    missing.SetContext(this);
                    stored.Add(missing);
                }
                return stored;
            }
        }

        public int? SavedPayBillId { get; private set; }

        public IPurchaseEvent FinanceCharge { get; private set; }

        public IList<IPurchaseEvent> DiscountPrintList { get; } = new List<IPurchaseEvent>();

        private IIntPayBillEventService Payments => CreateService<IIntPayBillEventService>();

        public IPayBillContainer GetContainerObject()
        {
            return _container;
        }

        public IPayBillContainer GetPayBillContainerObjectById(int payBillId, int? accountId)
        {
            var payment = Payments.GetItemById(payBillId);
            // The payment's own AccountId is used first. The accountId argument applies only when
            // the payment has none. A missing payment returns null and keeps the earlier
            // container.
            return payment == null ? null : _container = Fill(new PayBillContainer
            {
                PayBill = payment,
                IsFinanciallyEditable = Payments.IsFinanciallyEditable(payment),
                IsLinkedToConvertedDeposit = Payments.IsLinkedToConvertedDeposit(payment),
                HasReconciledLineItem = CreateService<IPresentationService>().JournalTransactionHasReconciledLineItemByBusinessEventId(payBillId)
            }, payment.AccountId ?? accountId);
        }

        public IPayBillContainer GetReversalContainerObjectById(int payBillId)
        {
            var payment = Payments.GetItemById(payBillId);
            // Fill is passed no account here, so a reversal's container has no NextEventId.
            return payment == null ? null : _container = Fill(new PayBillContainer { PayBill = Payments.GetReversal(payment) }, null);
        }

        public IPayBillContainer GetNewPayBillContainerObject(int? accountId)
        {
            var payment = Payments.GetNewItem();
            // The chosen account is set on the new payment as well as on the container, so both
            // agree from the start.
            payment.AccountId = accountId;
            return _container = Fill(new PayBillContainer { PayBill = payment }, accountId);
        }

        public IDictionary<int, T> GetCachedItemMap<T>() where T : class, IBusinessObject
        {
            // Each entity is keyed by its Id and stored as the value Database.Copy returns. Two
            // entities with the same Id would make ToDictionary throw.
            return Database.FindAll<T>().ToDictionary(i => i.Id, Database.Copy);
        }

        public void ResetContainer()
        {
            _container = null;
        }

        public void InitBaseBusinessEventSummary(bool includeClosed, int cardId, bool isReversal, int accountId, ref IEnumerable<IBaseBusinessEventSummary> summary, ref decimal outstandingAmount, ref decimal totalAmountDue, ref string nextEventId)
        {
            // When includeClosed is false, only bills that are still open are taken.
            var bills = Database.Table<PurchaseEvent>().Where(b => b.CardId == cardId && (includeClosed || b.IsOpen)).ToList();
            summary = bills.Select(b => (IBaseBusinessEventSummary)new BaseBusinessEventSummary { Id = b.Id, BusinessDomainType = typeof(IPurchaseEvent), CreatedByScreen = b.CreatedByScreen }).ToList();
            // Negative balances are debits the supplier owes back. Their sum is negated, so
            // balances of -20 and -5 give an outstandingAmount of 25. Positive balances add up
            // separately into totalAmountDue.
            outstandingAmount = -bills.Where(b => b.BalanceDue < 0).Sum(b => b.BalanceDue);
            totalAmountDue = bills.Where(b => b.BalanceDue > 0).Sum(b => b.BalanceDue);
            // A reversal draws from the reversal number sequence. Anything else takes the next
            // cheque number of the given account.
            nextEventId = isReversal ? Payments.GetNextReversalEventId() : Payments.GetNextEventId(accountId);
        }

        public bool AutoApplyToPurchaseDebit(int cardId, DateTime date)
        {
            var settlements = CreateService<IIntSettlePurchaseReturnEventService>();
            // Bills that still owe money are taken oldest first, so each debit pays off the
            // earliest bills before later ones.
            var bills = Database.Table<PurchaseEvent>().Where(b => b.CardId == cardId && b.BalanceDue > 0).OrderBy(b => b.DateOccurred).Select(b => b.Id).ToList();
            var applied = false;
            foreach (var debitId in Database.Table<PurchaseEvent>().Where(b => b.CardId == cardId && b.BalanceDue < 0).Select(b => b.Id).ToList())
            {
                foreach (var billId in bills)
                {
                    // Both the debit and the bill are read again from the table on every pass, not
                    // once outside the loops, so each amount comes from the balances as they are
                    // stored at that moment.
                    var debit = Database.Table<PurchaseEvent>().First(b => b.Id == debitId);
                    var bill = Database.Table<PurchaseEvent>().First(b => b.Id == billId);
                    // The settlement is the smaller of the debit still held and the bill still
                    // owed. A debit of -50 against a bill of 30 settles 30. A zero on either side
                    // is skipped.
                    var amount = Math.Min(-debit.BalanceDue, bill.BalanceDue);
                    if (amount <= 0)
                    {
                        continue;
                    }
                    // The settlement is started from a copy of the debit, then dated, carded and
                    // given the debit's account, with one line that points it at the bill.
                    var settlement = settlements.GetNewItem(Database.Copy<IPurchaseEvent>(debit));
                    settlement.DateOccurred = date;
                    settlement.CardId = cardId;
                    settlement.AccountId = debit.AccountId;
                    var line = settlements.GetNewPurchaseEventLine();
                    line.PurchaseEventId = billId;
                    line.AccountId = debit.AccountId;
                    line.Amount.Value = amount;
                    settlement.Lines.Add(line);
                    settlements.InsertItem(settlement);
                    applied = true;
                }
            }
            // True if at least one settlement was inserted, false when no debit and bill pair had
            // anything to settle.
            return applied;
        }

        /// <summary>Adds the next cheque number of the account and the blank finance charge line.</summary>
        private PayBillContainer Fill(PayBillContainer container, int? accountId)
        {
            container.AccountId = accountId;
            // With no account there is no cheque sequence, so NextEventId stays null.
            container.NextEventId = accountId.HasValue ? Payments.GetNextEventId(accountId.Value) : null;
            container.FinanceChargeLine = Payments.GetNewEventLine();
            // Lists every purchase event of the payment's card, open or closed, as summaries that
            // carry only an id, a type and the screen that created it.
            container.PurchaseEventStateSummary = Database.Table<PurchaseEvent>().Where(b => b.CardId == container.PayBill.CardId)
                .Select(b => (IBaseBusinessEventSummary)new BaseBusinessEventSummary { Id = b.Id, BusinessDomainType = typeof(IPurchaseEvent), CreatedByScreen = b.CreatedByScreen }).ToList();
            return container;
        }
    }
}
