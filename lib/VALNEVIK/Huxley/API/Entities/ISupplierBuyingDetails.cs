using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The buying terms kept on a supplier card.</summary>
    public interface ISupplierBuyingDetails
    {
        DocumentAction PurchaseDelivery { get; set; }
    }
}
