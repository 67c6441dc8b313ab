using System;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Money received into the undeposited funds account and not yet deposited: a receipt, a customer payment or a supplier refund.</summary>
    public interface IPrepareBankDepositSummary
    {
        int BusinessEventId { get; }
        /// <summary>The deposit line of the line type that names a transaction of its kind, to take its money in.</summary>
        ICashReceiptEventBankDepositLine DepositLine { get; }
        DateTime DateOccurred { get; }
        string EventId { get; }
        string Memo { get; }
        string PaymentMethod { get; }
        decimal Amount { get; }
        int UndepositedFundsAccountId { get; }
    }
}
