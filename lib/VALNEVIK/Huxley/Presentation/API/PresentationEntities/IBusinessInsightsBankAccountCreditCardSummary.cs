using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A bank or credit card account and its balance.</summary>
    public interface IBusinessInsightsBankAccountCreditCardSummary
    {
        int AccountId { get; }
        string AccountName { get; }
        SubAccountType SubType { get; }
        decimal Balance { get; }
    }
}
