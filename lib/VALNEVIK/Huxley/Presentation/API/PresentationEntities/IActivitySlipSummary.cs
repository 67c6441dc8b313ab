namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer's chargeable activity slips in total: the units and their value at the slips' rates.</summary>
    public interface IActivitySlipSummary : ILookupKey
    {
        int? CustomerId { get; }
        string CustomerName { get; }
        decimal Units { get; }
        decimal Amount { get; }
    }
}
