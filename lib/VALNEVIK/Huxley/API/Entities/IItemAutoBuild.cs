namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How many of an item one build makes.</summary>
    public interface IItemAutoBuild
    {
        double QuantityBuilt { get; set; }
    }
}
