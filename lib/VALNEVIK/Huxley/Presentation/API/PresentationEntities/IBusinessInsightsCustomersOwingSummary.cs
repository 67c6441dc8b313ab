namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer, what they owe and how much of it is overdue.</summary>
    public interface IBusinessInsightsCustomersOwingSummary
    {
        int CardId { get; }
        string CardName { get; }
        decimal Amount { get; }
        decimal Overdue { get; }
    }
}
