namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item to build, with how many and where.</summary>
    public interface IBuildOrBuySummary
    {
        int ItemId { get; }
        decimal Quantity { get; }
        int LocationId { get; }
    }
}
