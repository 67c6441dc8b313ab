using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>Money received into the undeposited funds account and not yet deposited: a receipt or a customer payment.</summary>
    public interface IPrepareBankDepositSummary
    {
        int BusinessEventId { get; }
        bool IsCustomerPayment { get; }
        DateTime DateOccurred { get; }
        string EventId { get; }
        string Memo { get; }
        string PaymentMethod { get; }
        decimal Amount { get; }
        int UndepositedFundsAccountId { get; }
    }
}
