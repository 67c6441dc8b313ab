namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An item as a supplier sells it: the supplier's number for the item.</summary>
    public interface IPurchasedItemLookup : ILookupKey
    {
        int ItemId { get; }
        int? SupplierId { get; }
        string SupplierItemNumber { get; }
    }
}
