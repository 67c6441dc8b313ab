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
    /// Customer payments. A payment is numbered after the receipts (CR000001 and on), must have
    /// its lines add up to the amount received, and may apply to an invoice no more than it owes.
    /// Saving one debits the amount to the account the money goes into and credits each line's
    /// account (receivables for invoices, deposits for orders), and adds each line to what has
    /// been paid on its invoice or order; a change or a deletion takes the old payment off first.
    /// </summary>
    public class ReceivePaymentEventService : PostingEventService<IReceivePaymentEvent, ReceivePaymentEvent>, IIntReceivePaymentEventService
    {
        public ReceivePaymentEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override IReceivePaymentEvent GetNewItem()
        {
            return new ReceivePaymentEvent { DateOccurred = DateTime.Today, TransactionUID = Guid.NewGuid(), IsTaxInclusive = true };
        }

        public IReceivePaymentToSaleEventLine GetNewSaleEventLine()
        {
            return new ReceivePaymentToSaleEventLine();
        }

        public IReceivePaymentToSaleOrderLine GetNewSaleOrderLine()
        {
            return new ReceivePaymentToSaleOrderLine();
        }

        public VALNEVIK.Huxley.API.ValueObjects.IPaymentDetails GetNewPaymentDetails()
        {
            return new CardPaymentDetails();
        }

        /// <summary>The next receipt number, after those of customer payments, receipts, refunds received and credits applied to sales.</summary>
        public string GetNextEventId()
        {
            return CashEventRules.NextNumber("CR", Records.Select(r => r.EventId).Concat(Database.Table<CashReceipt>().Select(r => r.EventId)).Concat(Database.Table<ReceiveRefund>().Select(r => r.EventId)).Concat(Database.Table<SettleSaleReturn>().Select(r => r.EventId)));
        }

        public override IReceivePaymentEvent InsertItem(IReceivePaymentEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            return base.InsertItem(item, out results);
        }

        /// <summary>A new, unsaved payment that undoes the given one: the amount and every line negated.</summary>
        public IReceivePaymentEvent GetReversal(IReceivePaymentEvent businessEvent)
        {
            BankDepositLines.RefuseDeposited(Database, businessEvent.Id);
            var reversal = (ReceivePaymentEvent)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            reversal.TransactionUID = Guid.NewGuid();
            reversal.Amount.Value = -reversal.Amount.Value;
            reversal.AmountForeign = -reversal.AmountForeign;
            foreach (var line in reversal.Lines)
            {
                line.Amount.Value = -line.Amount.Value;
                line.AmountForeign = -line.AmountForeign;
            }
            return reversal;
        }

        /// <summary>Not in a locked period, nor taken in by a recorded bank deposit.</summary>
        public override bool IsFinanciallyEditable(IReceivePaymentEvent businessEvent)
        {
            return base.IsFinanciallyEditable(businessEvent) && !BankDepositLines.IsDeposited(Database, businessEvent.Id);
        }

        /// <summary>A payment to an order no longer kept (made an invoice), or the transfer of such an order's deposits onto its invoice (received into the deposits account).</summary>
        public bool IsLinkedToConvertedDeposit(IReceivePaymentEvent payment)
        {
            var deposits = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.InvoicePaymentClearingAccount)?.AccountId;
            return payment.AccountId.HasValue && payment.AccountId == deposits || payment.Lines.OfType<IReceivePaymentToSaleOrderLine>().Any(l => !Database.Table<SaleOrder>().Any(o => o.Id == l.SaleOrderId));
        }

        public IEnumerable<IMerchantFeePayment> GetCashPaymentEventsByPaymentIds(IEnumerable<int> paymentIds)
        {
            return Database.Table<MerchantFeePayment>().Where(f => paymentIds.Contains(f.ReceivePaymentId)).Select(Database.Copy).ToList();
        }

        protected override IEnumerable<IValidationResult> Validate(IReceivePaymentEvent item)
        {
            if (!Database.Table<Card>().Any(c => c.Id == item.CardId))
            {
                yield return new ValidationResult(Severity.Error, "CardId", "Choose a customer.");
            }
            var total = item.Lines.Sum(l => l.Amount.Value);
            foreach (var result in CashEventRules.Check(Database, item.Id, item.EventId, item.DateOccurred, item.AccountId, Enumerable.Empty<CashEventLine>(), true, 0, Records.Select(r => new KeyValuePair<int, string>(r.Id, r.EventId))))
            {
                yield return result;
            }
            if (total != item.Amount.Value)
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("The payment is out of balance: {0:N2} is applied and {1:N2} received.", total, item.Amount.Value));
            }
            var stored = Records.FirstOrDefault(r => r.Id == item.Id);
            foreach (var line in item.Lines.OfType<IReceivePaymentToSaleEventLine>().Where(l => l.SaleEventId != 0))
            {
                var before = stored?.Lines.OfType<IReceivePaymentToSaleEventLine>().Where(l => l.SaleEventId == line.SaleEventId).Sum(l => l.Amount.Value) ?? 0;
                foreach (var result in SalePaymentRules.Check(Database, line.SaleEventId, line.Amount.Value, before))
                {
                    yield return result;
                }
            }
        }

        protected override string JournalSource => "CR";

        protected override void Settle(IReceivePaymentEvent payment, int sign)
        {
            foreach (var line in payment.Lines)
            {
                SalePaymentRules.Apply(Database, (line as IReceivePaymentToSaleEventLine)?.SaleEventId, (line as IReceivePaymentToSaleOrderLine)?.SaleOrderId, line.Amount.Value, sign);
            }
        }

        /// <summary>The amount debited to the account the money goes into; each line credited to its account.</summary>
        protected override IList<IGeneralAccountingEventLine> Postings(IReceivePaymentEvent payment)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            if (payment.AccountId.HasValue)
            {
                // A payment built without its amount (the one a sale or purchase screen takes today) pays what its lines apply.
                postings.Add(new GeneralJournalLine { AccountId = payment.AccountId.Value, Amount = payment.Amount.Value != 0 ? payment.Amount.Value : payment.Lines.Sum(l => l.Amount.Value), IsCredit = false, Memo = payment.Memo });
            }
            // A line to an order is held on the deposits collected account the file links (the order screen's own payment names receivables).
            var deposits = Database.Table<DefaultAccount>().FirstOrDefault(d => d.SettingType == DefaultAccountSettingType.CollectedDeposits)?.AccountId;
            postings.AddRange(payment.Lines.Where(l => l.AccountId.HasValue && l.Amount.Value != 0).Select(l => new GeneralJournalLine { AccountId = l is IReceivePaymentToSaleOrderLine && deposits.HasValue ? deposits.Value : l.AccountId.Value, Amount = l.Amount.Value, IsCredit = true, Memo = payment.Memo }));
            return postings;
        }
    }
}
