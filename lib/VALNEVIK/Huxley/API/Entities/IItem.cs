using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An inventory or service item.</summary>
    public interface IItem : IAggregateRoot
    {
        string ItemNumber { get; set; }
        string ItemName { get; set; }
        string Description { get; set; }
        bool IsInactive { get; set; }
        bool IsSold { get; set; }
        bool IsBought { get; set; }
        bool IsInventory { get; set; }
        int? PrimarySupplierId { get; set; }
        string SupplierItemNumber { get; set; }
    }
}
