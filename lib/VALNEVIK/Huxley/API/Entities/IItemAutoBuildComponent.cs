namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How many of a component item go into one auto-build of an item.</summary>
    public interface IItemAutoBuildComponent
    {
        int ItemId { get; set; }
        double Quantity { get; set; }
    }
}
