namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>What a build line shows of its item: the item and its stock on hand and average cost.</summary>
    public interface IBuildItemLineContainer
    {
        IItemLookup Item { get; }
        double OnHand { get; }
        decimal AverageCost { get; }
    }
}
