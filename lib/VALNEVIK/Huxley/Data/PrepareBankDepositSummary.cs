/*
 * A receipt waiting to be banked in a deposit. It holds the business event, its deposit line,
 * date, id, memo, payment method and amount, and the undeposited funds account it currently sits
 * in.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class PrepareBankDepositSummary : IPrepareBankDepositSummary
    {
        public int BusinessEventId { get; set; }
        public ICashReceiptEventBankDepositLine DepositLine { get; set; }
        public DateTime DateOccurred { get; set; }
        public string EventId { get; set; }
        public string Memo { get; set; }
        public string PaymentMethod { get; set; }
        public decimal Amount { get; set; }
        public int UndepositedFundsAccountId { get; set; }
    }
}
