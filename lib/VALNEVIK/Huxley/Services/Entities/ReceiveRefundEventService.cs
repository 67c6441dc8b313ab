using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Refunds received from suppliers for their debits: saving one debits the account the money
    /// goes into and credits each line's account (payables when the line names none), and takes
    /// the refund off the debit, so the bill's negative balance comes back to nothing. A refund
    /// is more than nothing and at most what the debit has left. A change or a deletion undoes
    /// the old refund first.
    /// </summary>
    public class ReceiveRefundEventService : PostingEventService<IReceiveRefundEvent, ReceiveRefund>, IIntReceiveRefundEventService
    {
        public ReceiveRefundEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IReceiveRefundEvent GetNewItem()
        {
            return new ReceiveRefund { DateOccurred = DateTime.Today };
        }

        public IReceiveRefundForPurchaseEventLine GetNewEventLine()
        {
            return new ReceiveRefundLine();
        }

        /// <summary>The next receipt number, shared with customer payments.</summary>
        public string GetNextEventId()
        {
            return new ReceivePaymentEventService(Database).GetNextEventId();
        }

        public override IReceiveRefundEvent InsertItem(IReceiveRefundEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            return base.InsertItem(item, out results);
        }

        /// <summary>A new, unsaved refund that undoes the given one: every line amount negated.</summary>
        public IReceiveRefundEvent GetReversal(IReceiveRefundEvent businessEvent)
        {
            BankDepositLines.RefuseDeposited(Database, businessEvent.Id);
            var reversal = (ReceiveRefund)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            foreach (var line in reversal.Lines)
            {
                line.Amount.Value = -line.Amount.Value;
                line.AmountForeign = -line.AmountForeign;
            }
            return reversal;
        }

        protected override IEnumerable<IValidationResult> Validate(IReceiveRefundEvent item)
        {
            if (!Database.Table<Card>().Any(c => c.Id == item.CardId))
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Choose a supplier.");
            }
            foreach (var result in CashEventRules.Check(Database, item.Id, item.EventId, item.DateOccurred, item.AccountId, Enumerable.Empty<CashEventLine>(), true, 0, Records.Select(r => new KeyValuePair<int, string>(r.Id, r.EventId))))
            {
                yield return result;
            }
            var amount = item.Lines.Sum(l => l.Amount.Value);
            if (amount >= 0)
            {
                var debit = Database.Table<PurchaseEvent>().FirstOrDefault(b => b.Id == item.PurchaseEventId);
                var before = Records.FirstOrDefault(r => r.Id == item.Id)?.Lines.Sum(l => l.Amount.Value) ?? 0;
                var left = -(debit?.BalanceDue ?? 0) + before;
                if (amount == 0 || amount > left)
                {
                    yield return new ValidationResult(Severity.Error, "ReceivedAmount", string.Format("The refund must be more than nothing and at most the debit of {0:N2}.", left));
                }
            }
        }

        /// <summary>Not in a locked period, nor taken in by a recorded bank deposit (as a receipt taken in by one).</summary>
        public override bool IsFinanciallyEditable(IReceiveRefundEvent businessEvent)
        {
            return base.IsFinanciallyEditable(businessEvent) && !BankDepositLines.IsDeposited(Database, businessEvent.Id);
        }

        protected override string JournalSource => "CR";

        protected override void Settle(IReceiveRefundEvent refund, int sign)
        {
            var debit = Database.Table<PurchaseEvent>().FirstOrDefault(b => b.Id == refund.PurchaseEventId);
            if (debit != null)
            {
                debit.AmountPaid -= sign * refund.Lines.Sum(l => l.Amount.Value);
            }
        }

        /// <summary>The refund debited to the account the money goes into; each line credited to its account, else the linked payables account.</summary>
        protected override IList<IGeneralAccountingEventLine> Postings(IReceiveRefundEvent refund)
        {
            var payables = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.AccountsPayable)?.AccountId;
            var postings = new List<IGeneralAccountingEventLine>();
            foreach (var line in refund.Lines.Where(l => (l.AccountId ?? payables).HasValue && refund.AccountId.HasValue && l.Amount.Value != 0))
            {
                postings.Add(new GeneralJournalLine { AccountId = refund.AccountId.Value, Amount = line.Amount.Value, IsCredit = false, Memo = refund.Memo });
                postings.Add(new GeneralJournalLine { AccountId = (line.AccountId ?? payables).Value, Amount = line.Amount.Value, IsCredit = true, Memo = line.Description ?? refund.Memo });
            }
            return postings;
        }
    }
}
