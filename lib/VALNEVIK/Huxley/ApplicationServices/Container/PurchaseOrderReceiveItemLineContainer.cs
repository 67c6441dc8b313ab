using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>An item line of an order as the receive items screen left it: units ordered, received before and received now.</summary>
    public class PurchaseOrderReceiveItemLineContainer
    {
        public int LineNumber { get; set; }
        public decimal PercentDiscount { get; set; }
        public IPurchaseLineBase PurchaseOrderLine { get; set; }
        public decimal ReceiveUnitCount { get; set; }
        public decimal UnitCount { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitAmount { get; set; }
        public decimal? UnitAmountForeign { get; set; }
        public bool IsInventory { get; set; }
        public decimal PurchaseOrderUnitCount { get; set; }
        public bool IsTaxExclusive { get; set; }
        public decimal Amount { get; set; }
        public decimal? AmountForeign { get; set; }
        public ITaxCodeLookup TaxCode { get; set; }
    }
}
