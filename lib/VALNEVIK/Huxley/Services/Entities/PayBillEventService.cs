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
    /// Supplier payments. A payment takes the next cheque number of the account it is paid out of,
    /// must have its lines add up to the amount paid, and may pay a bill no more than it owes.
    /// Saving one credits the amount to the account paid from and debits each line's account
    /// (payables for bills, deposits paid for orders), and adds each line to what has been paid
    /// on its bill or order; a change or a deletion takes the old payment off first.
    /// </summary>
    public class PayBillEventService : PostingEventService<IPayBillEvent, PayBillEvent>, IIntPayBillEventService
    {
        public PayBillEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPayBillEvent GetNewItem()
        {
            return new PayBillEvent { DateOccurred = DateTime.Today, UID = Guid.NewGuid(), IsTaxInclusive = true };
        }

        public IPayBillToPurchaseEventLine GetNewEventLine()
        {
            return new PayBillToPurchaseEventLine();
        }

        public IPayBillToPurchaseOrderLine GetNewOrderLine()
        {
            return new PayBillToPurchaseOrderLine();
        }

        /// <summary>One more than the highest all-digit number paid out of the account (by pay bills, spend money, refunds, pays or liability payments); the next CP number when there is none.</summary>
        public string GetNextEventId(int accountId)
        {
            var paid = Records.Where(r => r.AccountId == accountId).Select(r => r.EventId)
                .Concat(Database.Table<CashPayment>().Where(p => p.AccountId == accountId).Select(p => p.EventId))
                .Concat(Database.Table<PayRefund>().Where(p => p.AccountId == accountId).Select(p => p.EventId))
                .Concat(Database.Table<EmployeePaymentEvent>().Where(p => p.AccountId == accountId).Select(p => p.EventId))
                .Concat(Database.Table<PayLiability>().Where(p => p.AccountId == accountId).Select(p => p.EventId));
            var numbers = paid.Where(e => !string.IsNullOrEmpty(e) && e.Length < 10 && e.All(char.IsDigit)).Select(long.Parse).ToList();
            return numbers.Any() ? (numbers.Max() + 1).ToString() : CashEventRules.NextNumber("CP", Records.Select(r => r.EventId).Concat(Database.Table<CashPayment>().Select(p => p.EventId)).Concat(Database.Table<PayRefund>().Select(p => p.EventId)));
        }

        public string GetNextReversalEventId()
        {
            return CashEventRules.NextNumber("CD", Records.Select(r => r.EventId));
        }

        public override IPayBillEvent InsertItem(IPayBillEvent item, out IEnumerable<IValidationResult> results)
        {
            Number(item);
            item.UID = item.UID ?? Guid.NewGuid();
            return base.InsertItem(item, out results);
        }

        /// <summary>A recorded payment moved to another account has its number cleared for that account's next (src's AccountChanged), which it is given as a new one is.</summary>
        public override IPayBillEvent UpdateItem(IPayBillEvent item, out IEnumerable<IValidationResult> results)
        {
            Number(item);
            return base.UpdateItem(item, out results);
        }

        private void Number(IPayBillEvent item)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = item.AccountId.HasValue && item.Amount.Value >= 0 ? GetNextEventId(item.AccountId.Value) : GetNextReversalEventId();
            }
        }

        /// <summary>A new, unsaved payment that undoes the given one: the amount and every line negated.</summary>
        public IPayBillEvent GetReversal(IPayBillEvent businessEvent)
        {
            var reversal = (PayBillEvent)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            reversal.UID = Guid.NewGuid();
            reversal.Amount.Value = -reversal.Amount.Value;
            reversal.AmountForeign = -reversal.AmountForeign;
            foreach (var line in reversal.Lines)
            {
                line.Amount.Value = -line.Amount.Value;
                line.AmountForeign = -line.AmountForeign;
            }
            return reversal;
        }

        /// <summary>A payment to an order no longer kept (made a bill), or the transfer of such an order's deposits onto its bill (paid out of the deposits paid account).</summary>
        public bool IsLinkedToConvertedDeposit(IPayBillEvent payment)
        {
            var deposits = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.DepositsPaidTransferAccount)?.AccountId;
            return payment.AccountId.HasValue && payment.AccountId == deposits || payment.Lines.OfType<IPayBillToPurchaseOrderLine>().Any(l => !Database.Table<PurchaseOrder>().Any(o => o.Id == l.PurchaseOrderId));
        }

        protected override IEnumerable<IValidationResult> Validate(IPayBillEvent item)
        {
            if (!Database.Table<Card>().Any(c => c.Id == item.CardId))
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Choose a supplier.");
            }
            var numbers = Records.Where(r => r.AccountId == item.AccountId).Select(r => new KeyValuePair<int, string>(r.Id, r.EventId))
                .Concat(Database.Table<CashPayment>().Where(p => p.AccountId == item.AccountId).Select(p => new KeyValuePair<int, string>(-1, p.EventId)));
            foreach (var result in CashEventRules.Check(Database, item.Id, item.EventId, item.DateOccurred, item.AccountId, Enumerable.Empty<CashEventLine>(), true, 0, numbers))
            {
                yield return result;
            }
            var total = item.Lines.Sum(l => l.Amount.Value);
            if (total != item.Amount.Value)
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("The payment is out of balance: {0:N2} is applied and {1:N2} paid.", total, item.Amount.Value));
            }
            var stored = Records.FirstOrDefault(r => r.Id == item.Id);
            foreach (var line in item.Lines.OfType<IPayBillToPurchaseEventLine>().Where(l => l.PurchaseEventId != 0))
            {
                var bill = Database.Table<PurchaseEvent>().FirstOrDefault(b => b.Id == line.PurchaseEventId);
                var before = stored?.Lines.OfType<IPayBillToPurchaseEventLine>().Where(l => l.PurchaseEventId == line.PurchaseEventId).Sum(l => l.Amount.Value) ?? 0;
                var paid = bill == null ? 0 : bill.AmountPaid - before + line.Amount.Value;
                if (bill == null)
                {
                    yield return new ValidationResult(Severity.Error, "Lines", "The bill no longer exists.");
                }
                else if (bill.TotalAmount > 0 && (paid > bill.TotalAmount || paid < 0))
                {
                    yield return new ValidationResult(Severity.Error, "Lines", string.Format("More is applied to bill {0} than its balance due of {1:N2}.", bill.PurchaseNumber, bill.BalanceDue + before));
                }
            }
        }

        protected override string JournalSource => "CD";

        protected override void Settle(IPayBillEvent payment, int sign)
        {
            foreach (var line in payment.Lines)
            {
                var billLine = line as IPayBillToPurchaseEventLine;
                Purchase purchase = billLine != null
                    ? (Purchase)Database.Table<PurchaseEvent>().FirstOrDefault(b => b.Id == billLine.PurchaseEventId)
                    : Database.Table<PurchaseOrder>().FirstOrDefault(o => o.Id == ((IPayBillToPurchaseOrderLine)line).PurchaseOrderId);
                if (purchase != null)
                {
                    purchase.AmountPaid += sign * line.Amount.Value;
                }
            }
        }

        /// <summary>The amount credited to the account paid from; each line debited to its account.</summary>
        protected override IList<IGeneralAccountingEventLine> Postings(IPayBillEvent payment)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            if (payment.AccountId.HasValue)
            {
                // A payment built without its amount (the one a sale or purchase screen takes today) pays what its lines apply.
                postings.Add(new GeneralJournalLine { AccountId = payment.AccountId.Value, Amount = payment.Amount.Value != 0 ? payment.Amount.Value : payment.Lines.Sum(l => l.Amount.Value), IsCredit = true, Memo = payment.Memo });
            }
            postings.AddRange(payment.Lines.Where(l => l.AccountId.HasValue && l.Amount.Value != 0).Select(l => new GeneralJournalLine { AccountId = l.AccountId.Value, Amount = l.Amount.Value, IsCredit = false, Memo = payment.Memo }));
            return postings;
        }
    }
}
