using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;
using VALNEVIK.Huxley.UI.Model.Context;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Spend money: a payment saved without a number takes its account's next cheque number
    /// (CP000001 and on while the account has none), must have its lines add up to the amount
    /// paid, and posts a credit of that amount to the account it was paid from and debits to its
    /// line accounts (tax to each tax code's paid account); a change or a deletion takes the old
    /// posting off first.
    /// </summary>
    public class CashPaymentEventService : StoreService<ICashPaymentEvent, CashPayment>, IIntCashPaymentEventService, ICashPaymentService
    {
        private const string Prefix = "CP";
        private CashPayment _replaced;

        public CashPaymentEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public override ICashPaymentEvent GetNewItem()
        {
            return new CashPayment { DateOccurred = DateTime.Today, UID = Guid.NewGuid(), IsTaxInclusive = true };
        }

        public ICashPaymentEventLineBase GetNewLine()
        {
            return new CashPaymentLine();
        }

        public ICashPaymentEventElectronicPaymentFromPayBillLine GetNewElectronicPaymentFromPayBillLine()
        {
            return new CashPaymentElectronicPaymentFromPayBillLine();
        }

        public ICashPaymentEventElectronicPaymentFromEmployeePaymentLine GetNewElectronicPaymentFromEmployeePaymentLine()
        {
            return new CashPaymentElectronicPaymentFromEmployeePaymentLine();
        }

        public ICashPaymentEventElectronicPaymentFromPayLiabilityLine GetNewElectronicPaymentFromPayLiabilityLine()
        {
            return new CashPaymentElectronicPaymentFromPayLiabilityLine();
        }

        public ICashPaymentEventElectronicPaymentFromCashPaymentLine GetNewElectronicPaymentFromCashPaymentLine()
        {
            return new CashPaymentElectronicPaymentFromCashPaymentLine();
        }

        public string GetNextElectronicPaymentEventId()
        {
            return CashEventRules.NextNumber("EP", Records.Select(r => r.EventId));
        }

        public void ReimburseExpenses(int cashPaymentEventId, int lineId)
        {
            var line = (CashPaymentLine)Records.First(r => r.Id == cashPaymentEventId).Lines[lineId];
            line.IsReimbursed = !line.IsReimbursed;
            Database.Save();
        }

        public string GetNextEventId()
        {
            return CashEventRules.NextNumber(Prefix, Records.Select(r => r.EventId).Concat(Database.Table<PayBillEvent>().Select(p => p.EventId)));
        }

        /// <summary>The next cheque number of the account, shared with pay bills: one more than the highest all-digit number paid from it; the next CP number when it has none.</summary>
        public string GetNextEventId(int accountId)
        {
            return new PayBillEventService(Database).GetNextEventId(accountId);
        }

        /// <summary>Marks the cheques of the payments of those ids as printed; each number given is its payment's, which another account's cheque may share, so it marks nothing of itself.</summary>
        public void UpdateChequeAlreadyPrinted(int[] ids, string[] eventIds)
        {
            foreach (var record in Records.Where(r => ids.Contains(r.Id)))
            {
                record.ChequeAlreadyPrinted = true;
            }
            Database.Save();
        }

        /// <summary>Records how the remittance advices of those payments were delivered.</summary>
        public void UpdateDocumentAction(int[] ids, DocumentAction documentAction)
        {
            foreach (var record in Records.Where(r => ids.Contains(r.Id)))
            {
                record.RemittanceStatus = documentAction;
            }
            Database.Save();
        }

        public override ICashPaymentEvent InsertItem(ICashPaymentEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = item.AccountId.HasValue ? GetNextEventId(item.AccountId.Value) : GetNextEventId();
            }
            item.UID = item.UID ?? Guid.NewGuid();
            item.EffectiveTaxAmount = Tax(item);
            return base.InsertItem(item, out results);
        }

        public override ICashPaymentEvent UpdateItem(ICashPaymentEvent item, out IEnumerable<IValidationResult> results)
        {
            item.EffectiveTaxAmount = Tax(item);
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

        public IEnumerable<IJournalTransaction> PreviewEvent(ICashPaymentEvent businessEvent)
        {
            return CashEventRules.Preview(Postings(businessEvent), businessEvent.DateOccurred, businessEvent.Memo, "CD");
        }

        /// <summary>A new, unsaved payment that undoes the given one: the amount paid and every line amount negated.</summary>
        public ICashPaymentEvent GetReversal(ICashPaymentEvent businessEvent)
        {
            return new CashPayment
            {
                DateOccurred = DateTime.Today,
                Memo = businessEvent.Memo,
                AccountId = businessEvent.AccountId,
                CardId = businessEvent.CardId,
                CategoryId = businessEvent.CategoryId,
                IsTaxInclusive = businessEvent.IsTaxInclusive,
                PaidAmount = -businessEvent.PaidAmount,
                PaidAmountForeign = -businessEvent.PaidAmountForeign,
                ForeignCurrencyId = businessEvent.ForeignCurrencyId,
                CurrencyExchangeRate = businessEvent.CurrencyExchangeRate,
                RemittanceStatus = businessEvent.RemittanceStatus,
                StatementText = businessEvent.StatementText,
                Address = businessEvent.Address,
                UID = Guid.NewGuid(),
                Lines = businessEvent.Lines.OfType<ICashPaymentEventLine>().Select(l => (ICashPaymentEventLineBase)new CashPaymentLine { AccountId = l.AccountId, JobId = l.JobId, TaxCodeId = l.TaxCodeId, Memo = l.Memo, Amount = -l.Amount })
                    .Concat(businessEvent.Lines.OfType<ICashPaymentEventElectronicPaymentLine>().Select(l => (ICashPaymentEventLineBase)ElectronicPaymentLines.NewLine(ElectronicPaymentLines.TypeOf(l), l.LinkedEventId, l.AccountId, -l.Amount.Value))).ToList()
            };
        }

        public bool IsFinanciallyEditable(ICashPaymentEvent businessEvent)
        {
            return CashEventRules.IsFinanciallyEditable(Database, businessEvent.DateOccurred);
        }

        protected override IEnumerable<IValidationResult> Validate(ICashPaymentEvent item)
        {
            var numbers = Records.Where(r => r.AccountId == item.AccountId).Select(r => new KeyValuePair<int, string>(r.Id, r.EventId))
                .Concat(Database.Table<PayBillEvent>().Where(p => p.AccountId == item.AccountId).Select(p => new KeyValuePair<int, string>(-1, p.EventId)));
            return CashEventRules.Check(Database, item.Id, item.EventId, item.DateOccurred, item.AccountId, Lines(item), item.IsTaxInclusive, item.PaidAmount, numbers).ToList();
        }

        protected override IEnumerable<IValidationResult> ValidateDelete(ICashPaymentEvent item)
        {
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, nameof(ICashPaymentEvent.DateOccurred), "A transaction in a locked period cannot be deleted.");
            }
        }

        protected override void OnSaving(CashPayment record)
        {
            if (_replaced != null)
            {
                JournalRules.Post(Database, Postings(_replaced), -1, _replaced.DateOccurred);
            }
            JournalRules.Post(Database, Postings(record), 1, record.DateOccurred);
        }

        protected override void OnDeleting(CashPayment record)
        {
            JournalRules.Post(Database, Postings(record), -1, record.DateOccurred);
        }

        /// <summary>The amount paid credited to the paying account; each line debited to its account, its tax to the tax code's paid account.</summary>
        private IList<IGeneralAccountingEventLine> Postings(ICashPaymentEvent payment)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            if (payment.AccountId.HasValue)
            {
                postings.Add(new GeneralJournalLine { AccountId = payment.AccountId.Value, Amount = payment.PaidAmount, IsCredit = true, Memo = payment.Memo });
            }
            postings.AddRange(CashEventRules.LinePostings(Database, Lines(payment), payment.IsTaxInclusive, false));
            return postings;
        }

        private decimal Tax(ICashPaymentEvent payment)
        {
            return Lines(payment).Sum(l => CashEventRules.Tax(Database, l.TaxCodeId, l.Amount, payment.IsTaxInclusive));
        }

        private static IEnumerable<CashEventLine> Lines(ICashPaymentEvent payment)
        {
            return payment.Lines.OfType<ICashPaymentEventLine>().Select(l => new CashEventLine(l.AccountId, l.TaxCodeId, l.Amount, l.Memo))
                .Concat(payment.Lines.OfType<ICashPaymentEventElectronicPaymentLine>().Select(l => new CashEventLine(l.AccountId, null, l.Amount.Value, null)));
        }
    }
}
