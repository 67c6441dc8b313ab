namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer's balance owing and how much of it is overdue.</summary>
    public interface IBusinessInsightsAgedReceivableByCustomerSummary
    {
        int CustomerDataRecordId { get; }
        string CustomerName { get; }
        decimal Amount { get; }
        decimal Overdue { get; }
    }
}
