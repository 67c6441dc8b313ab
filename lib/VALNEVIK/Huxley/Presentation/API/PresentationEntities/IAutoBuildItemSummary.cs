namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item that can be built from its components, with how many to build and where.</summary>
    public interface IAutoBuildItemSummary
    {
        int ItemId { get; }
        string ItemNumber { get; }
        string ItemName { get; }
        double OnHand { get; }
        /// <summary>How many items one build makes.</summary>
        double QuantityBuilt { get; }
        double QuantityToBeBuilt { get; set; }
        int LocationId { get; set; }
    }
}
