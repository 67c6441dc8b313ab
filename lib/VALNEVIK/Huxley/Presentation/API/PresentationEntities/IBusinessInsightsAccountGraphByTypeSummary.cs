using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The balance of the accounts of one sub-type.</summary>
    public interface IBusinessInsightsAccountGraphByTypeSummary
    {
        SubAccountType Type { get; }
        decimal Balance { get; }
    }
}
