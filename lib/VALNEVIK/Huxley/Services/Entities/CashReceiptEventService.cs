using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.ValueObjects;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Receive money: a receipt is numbered CR000001 and on (after customer payments too) when saved without a number, must have
    /// its lines add up to the amount received, and posts a debit of that amount to the account it
    /// was received into and credits to its line accounts (tax to each tax code's collected
    /// account); a change or a deletion takes the old posting off first.
    /// </summary>
    public class CashReceiptEventService : StoreService<ICashReceiptEvent, CashReceipt>, IIntCashReceiptEventService, ICashReceiptService
    {
        private CashReceipt _replaced;

        public CashReceiptEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override ICashReceiptEvent GetNewItem()
        {
            return new CashReceipt { DateOccurred = DateTime.Today, UID = Guid.NewGuid(), IsTaxInclusive = true };
        }

        public ICashReceiptEventLineBase GetNewLine()
        {
            return new CashReceiptLine();
        }

        public string GetNextEventId()
        {
            return new ReceivePaymentEventService(Database).GetNextEventId();
        }

        public override ICashReceiptEvent InsertItem(ICashReceiptEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            item.UID = item.UID ?? Guid.NewGuid();
            return base.InsertItem(item, out results);
        }

        public override ICashReceiptEvent UpdateItem(ICashReceiptEvent item, out IEnumerable<IValidationResult> results)
        {
            _replaced = Records.FirstOrDefault(r => r.Id == item.Id);
            try
            {
                return base.UpdateItem(item, out results);
            }
            finally
            {
                _replaced = null;
            }
        }

        public IEnumerable<IJournalTransaction> PreviewEvent(ICashReceiptEvent businessEvent)
        {
            return CashEventRules.Preview(Postings(businessEvent), businessEvent.DateOccurred, businessEvent.Memo, "CR");
        }

        /// <summary>A new, unsaved receipt that undoes the given one: the amount received and every line amount negated.</summary>
        public ICashReceiptEvent GetReversal(ICashReceiptEvent businessEvent)
        {
            BankDepositLines.RefuseDeposited(Database, businessEvent.Id);
            return new CashReceipt
            {
                DateOccurred = DateTime.Today,
                Memo = businessEvent.Memo,
                AccountId = businessEvent.AccountId,
                CardId = businessEvent.CardId,
                CategoryId = businessEvent.CategoryId,
                IsTaxInclusive = businessEvent.IsTaxInclusive,
                ReceivedAmount = -businessEvent.ReceivedAmount,
                ReceivedAmountForeign = -businessEvent.ReceivedAmountForeign,
                ForeignCurrencyId = businessEvent.ForeignCurrencyId,
                CurrencyExchangeRate = businessEvent.CurrencyExchangeRate,
                PaymentBankingDetails = businessEvent.PaymentBankingDetails,
                ReceiptStatus = businessEvent.ReceiptStatus,
                IsReversal = true,
                UID = Guid.NewGuid(),
                Lines = businessEvent.Lines.OfType<ICashReceiptEventLine>().Select(l => (ICashReceiptEventLineBase)new CashReceiptLine { AccountId = l.AccountId, JobId = l.JobId, TaxCodeId = l.TaxCodeId, Memo = l.Memo, Amount = -l.Amount })
                    .Concat(businessEvent.Lines.OfType<ICashReceiptEventBankDepositLine>().Select(l => BankDepositLines.Negated(l))).ToList()
            };
        }

        /// <summary>Not in a locked period, nor taken in by a recorded bank deposit.</summary>
        public bool IsFinanciallyEditable(ICashReceiptEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred) && !BankDepositLines.IsDeposited(Database, businessEvent.Id);
        }

        public bool IsFinanciallyDeletable(ICashReceiptEvent businessEvent)
        {
            return IsFinanciallyEditable(businessEvent);
        }

        protected override IEnumerable<IValidationResult> Validate(ICashReceiptEvent item)
        {
            return CashEventRules.Check(Database, item.Id, item.EventId, item.DateOccurred, item.AccountId, Lines(item), item.IsTaxInclusive, item.ReceivedAmount, Records.Select(r => new KeyValuePair<int, string>(r.Id, r.EventId))).ToList();
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(ICashReceiptEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICashReceiptEvent.DateOccurred), "A transaction in a locked period or a recorded bank deposit cannot be deleted.");
            }
        }

        protected override void OnSaving(CashReceipt record)
        {
            // Banking details with no payment method chosen and no notes are none: not saved with the receipt, as a customer payment's are not.
            if (record.PaymentBankingDetails is ICardPaymentDetails details && details.PaymentMethodId == 0 && string.IsNullOrEmpty(details.Notes))
            {
                record.PaymentBankingDetails = null;
            }
            if (_replaced != null)
            {
                JournalRules.Post(Database, Postings(_replaced), -1, _replaced.DateOccurred);
            }
            JournalRules.Post(Database, Postings(record), 1, record.DateOccurred);
        }

        protected override void OnDeleting(CashReceipt record)
        {
            JournalRules.Post(Database, Postings(record), -1, record.DateOccurred);
        }

        /// <summary>The amount received debited to the receiving account; each line credited to its account, its tax to the tax code's collected account.</summary>
        private IList<IGeneralAccountingEventLine> Postings(ICashReceiptEvent receipt)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            if (receipt.AccountId.HasValue)
            {
                postings.Add(new GeneralJournalLine { AccountId = receipt.AccountId.Value, Amount = receipt.ReceivedAmount, IsCredit = false, Memo = receipt.Memo });
            }
            postings.AddRange(CashEventRules.LinePostings(Database, Lines(receipt), receipt.IsTaxInclusive, true));
            return postings;
        }

        private static IEnumerable<CashEventLine> Lines(ICashReceiptEvent receipt)
        {
            return receipt.Lines.Select(l => new CashEventLine(l.AccountId, (l as ICashReceiptEventLine)?.TaxCodeId, l.Amount, (l as ICashReceiptEventLine)?.Memo));
        }
    }
}
