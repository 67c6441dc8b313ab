namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A location row with the details an item's location list is built from.</summary>
    public interface ILocationDetailLookup : ILookupKey
    {
        string Identifier { get; }
        string Name { get; }
        bool IsVisible { get; }
        bool CanSell { get; }
        bool IsPrimary { get; }
        int ChangeCtr { get; }
    }
}
