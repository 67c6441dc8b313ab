namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A component item a build takes, with the units it needs in all.</summary>
    public interface IAutoBuildItemComponent
    {
        int ItemId { get; }
        double Quantity { get; }
    }
}
