namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A supplier, what is owed to them and how much of it is overdue.</summary>
    public interface IBusinessInsightsSuppliersOwedSummary
    {
        int CardId { get; }
        string CardName { get; }
        decimal Amount { get; }
        decimal Overdue { get; }
    }
}
