using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A bank or credit card account and its balance.</summary>
    public interface IBusinessInsightsCashPositionSummary
    {
        int AccountId { get; }
        string AccountDescription { get; }
        SubAccountType SubType { get; }
        decimal Balance { get; }
    }
}
