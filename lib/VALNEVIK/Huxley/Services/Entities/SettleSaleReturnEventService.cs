using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Data;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// A customer's credit (a return or a discount, a sale with a negative balance) applied to
    /// their invoices and orders. Saving one adds each line to what has been paid on its invoice
    /// or order and takes the total off the credit's sale, so both balances come down; orders'
    /// lines move the amount from receivables to deposits. A change or a deletion undoes the old
    /// settlement first.
    /// </summary>
    public class SettleSaleReturnEventService : PostingEventService<ISettleSaleReturnEvent, SettleSaleReturn>, IIntSettleSaleReturnEventService
    {
        public SettleSaleReturnEventService(CompanyFileDatabase database) : base(database)
        {
        }

        public ISettleSaleReturnEvent GetNewItem(ISaleEvent source)
        {
            return new SettleSaleReturn { SaleEventId = source.Id, CardId = source.CardId, AccountId = source.AccountId, CategoryId = source.CategoryId, ForeignCurrencyId = source.ForeignCurrencyId, CurrencyExchangeRate = source.CurrencyExchangeRate, DateOccurred = DateTime.Today };
        }

        public ISettleSaleReturnToSaleEventLine GetNewSaleEventLine()
        {
            return new SettleSaleReturnToSaleEventLine();
        }

        public ISettleSaleReturnToSaleOrderLine GetNewSaleOrderLine()
        {
            return new SettleSaleReturnToSaleOrderLine();
        }

        /// <summary>The next receipt number, shared with customer payments.</summary>
        public string GetNextEventId()
        {
            return new ReceivePaymentEventService(Database).GetNextEventId();
        }

        public override ISettleSaleReturnEvent InsertItem(ISettleSaleReturnEvent item, out IEnumerable<IValidationResult> results)
        {
            if (string.IsNullOrWhiteSpace(item.EventId))
            {
                item.EventId = GetNextEventId();
            }
            item.Amount.Value = item.Lines.Sum(l => l.Amount.Value);
            return base.InsertItem(item, out results);
        }

        public override ISettleSaleReturnEvent UpdateItem(ISettleSaleReturnEvent item, out IEnumerable<IValidationResult> results)
        {
            item.Amount.Value = item.Lines.Sum(l => l.Amount.Value);
            return base.UpdateItem(item, out results);
        }

        public ISettleSaleReturnEvent GetReversal(ISettleSaleReturnEvent businessEvent)
        {
            var reversal = (SettleSaleReturn)Database.Copy(businessEvent);
            reversal.Id = 0;
            reversal.EventId = null;
            reversal.DateOccurred = DateTime.Today;
            foreach (var line in reversal.Lines)
            {
                line.Amount.Value = -line.Amount.Value;
            }
            return reversal;
        }

        protected override IEnumerable<IValidationResult> Validate(ISettleSaleReturnEvent item)
        {
            var credit = Database.Table<SaleEvent>().FirstOrDefault(s => s.Id == item.SaleEventId);
            var before = Records.FirstOrDefault(r => r.Id == item.Id)?.Amount.Value ?? 0;
            var total = item.Lines.Sum(l => l.Amount.Value);
            if (credit == null)
            {
                yield return new ValidationResult(Severity.Error, "SaleEventId", "The credit no longer exists.");
            }
            else if (total > before - credit.BalanceDue)
            {
                yield return new ValidationResult(Severity.Error, "Lines", string.Format("More is applied than the credit of {0:N2}.", before - credit.BalanceDue));
            }
            if (!IsFinanciallyEditable(item))
            {
                yield return new ValidationResult(Severity.Error, "DateOccurred", "The date falls in a locked period.");
            }
        }

        /// <summary>A settlement's locked period is checked when it is saved, not when it is deleted.</summary>
        protected override IEnumerable<IValidationResult> ValidateDelete(ISettleSaleReturnEvent item)
        {
            return Enumerable.Empty<IValidationResult>();
        }

        protected override string JournalSource => "SJ";

        protected override void Settle(ISettleSaleReturnEvent settlement, int sign)
        {
            foreach (var line in settlement.Lines)
            {
                SalePaymentRules.Apply(Database, (line as ISettleSaleReturnToSaleEventLine)?.SaleEventId, (line as ISettleSaleReturnToSaleOrderLine)?.SaleOrderId, line.Amount.Value, sign);
            }
            SalePaymentRules.Apply(Database, settlement.SaleEventId, null, -settlement.Lines.Sum(l => l.Amount.Value), sign);
        }

        /// <summary>Credit applied to an order leaves receivables for the order's deposits; credit applied to invoices stays in receivables.</summary>
        protected override IList<IGeneralAccountingEventLine> Postings(ISettleSaleReturnEvent settlement)
        {
            var postings = new List<IGeneralAccountingEventLine>();
            foreach (var line in settlement.Lines.Where(l => l.AccountId.HasValue && l.AccountId != settlement.AccountId && settlement.AccountId.HasValue && l.Amount.Value != 0))
            {
                postings.Add(new GeneralJournalLine { AccountId = settlement.AccountId.Value, Amount = line.Amount.Value, IsCredit = false, Memo = settlement.Memo });
                postings.Add(new GeneralJournalLine { AccountId = line.AccountId.Value, Amount = line.Amount.Value, IsCredit = true, Memo = settlement.Memo });
            }
            return postings;
        }
    }
}
