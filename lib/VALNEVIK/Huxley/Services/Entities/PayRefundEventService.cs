using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Refunds of a customer's credit: saving one credits the bank account it is paid from and
    /// debits each line's receivables account, and takes the refunded amount off what has been
    /// paid on the credit's sale, so the sale's negative balance comes back to nothing. A change
    /// or a deletion undoes the old refund first.
    /// </summary>
    public class PayRefundEventService : PostingEventService<IPayRefundEvent, PayRefund>, IIntPayRefundEventService, IPayRefundEventService
    {
        public PayRefundEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IPayRefundEvent GetNewItem()
        {
            return new PayRefund { DateOccurred = DateTime.Today };
        }

        public override IPayRefundEvent InsertItem(IPayRefundEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = item.IsReversal || !item.AccountId.HasValue ? GetNextReversalEventId() : GetNextEventId(item.AccountId.Value);
            }
            return base.InsertItem(item, out results);
        }

        public IPayRefundEventLine GetNewLine()
        {
            return new PayRefundLine();
        }

        /// <summary>The next cheque number of the account, shared with pay bills and spend money.</summary>
        public string GetNextEventId(int accountId)
        {
            return new PayBillEventService(Database).GetNextEventId(accountId);
        }

        public string GetNextReversalEventId()
        {
            return CashEventRules.NextNumber("REV", Records.Select(r => r.EventId));
        }

        /// <summary>Marks the cheques of the refunds of those ids as printed; each number given is its refund's, which another account's cheque may share, so it marks nothing of itself.</summary>
        public void UpdateChequeAlreadyPrinted(int[] ids, string[] eventIds)
        {
            foreach (var record in Records.Where(r => ids.Contains(r.Id)))
            {
                record.ChequeAlreadyPrinted = true;
            }
            Database.Save();
        }

        public void UpdateDocumentAction(int[] ids, DocumentAction documentAction)
        {
            foreach (var record in Records.Where(r => ids.Contains(r.Id)))
            {
                record.RemittanceStatus = documentAction;
            }
            Database.Save();
        }

        public IEnumerable<IMerchantFeePayment> GetCashPaymentEventsByRefundIds(IEnumerable<int> refundIds)
        {
            return Database.Table<MerchantFeePayment>().Where(f => f.PayRefundId.HasValue && refundIds.Contains(f.PayRefundId.Value)).Select(Database.Copy).ToList();
        }

        /// <summary>A new, unsaved refund that undoes the given one: every line amount negated.</summary>
        public IPayRefundEvent GetReversal(IPayRefundEvent businessEvent)
        {
            var reversal = (PayRefund)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            reversal.IsReversal = true;
            foreach (var line in reversal.Lines)
            {
                line.Amount.Value = -line.Amount.Value;
                line.AmountForeign = -line.AmountForeign;
            }
            return reversal;
        }

        /// <summary>A bank account, a date outside the locked period and a number no other refund of that account holds; a refund never pays out more than the credit left on its sale.</summary>
        protected override IEnumerable<IValidationResult> Validate(IPayRefundEvent item)
        {
            foreach (var result in CashEventRules.Check(Database, item.Id, item.EventId, item.DateOccurred, item.AccountId, Enumerable.Empty<CashEventLine>(), true, 0, Records.Where(r => r.AccountId == item.AccountId).Select(r => new KeyValuePair<int, string>(r.Id, r.EventId))))
            {
                yield return result;
            }
            var stored = Records.FirstOrDefault(r => r.Id == item.Id);
            foreach (var line in item.Lines.Where(l => !item.IsReversal))
            {
                var sale = Database.Table<SaleEvent>().FirstOrDefault(s => s.Id == line.SaleEventId);
                var credit = -(sale?.BalanceDue ?? 0) + (stored?.Lines.Where(l => l.SaleEventId == line.SaleEventId).Sum(l => l.Amount.Value) ?? 0);
                if (line.Amount.Value <= 0 || line.Amount.Value > credit)
                {
                    yield return new ValidationResult(Severity.Error, "Amount", string.Format("The refund must be more than nothing and at most the credit of {0:N2}.", credit));
                }
            }
        }

        protected override string JournalSource => "CD";

        protected override void Settle(IPayRefundEvent refund, int sign)
        {
            foreach (var line in refund.Lines)
            {
                SalePaymentRules.Apply(Database, line.SaleEventId, null, -line.Amount.Value, sign);
            }
        }

        /// <summary>The refund credited to the bank account paid from; each line debited to its receivables account (the linked receivables account when the sale names none).</summary>
        protected override IList<IGeneralAccountingEventLine> Postings(IPayRefundEvent refund)
        {
            var receivables = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.AccountsReceivable)?.AccountId;
            var postings = new List<IGeneralAccountingEventLine>();
            foreach (var line in refund.Lines.Where(l => (l.AccountId ?? receivables).HasValue && refund.AccountId.HasValue && l.Amount.Value != 0))
            {
                postings.Add(new GeneralJournalLine { AccountId = refund.AccountId.Value, Amount = line.Amount.Value, IsCredit = true, Memo = refund.Memo });
                postings.Add(new GeneralJournalLine { AccountId = (line.AccountId ?? receivables).Value, Amount = line.Amount.Value, IsCredit = false, Memo = refund.Memo });
            }
            return postings;
        }
    }
}
