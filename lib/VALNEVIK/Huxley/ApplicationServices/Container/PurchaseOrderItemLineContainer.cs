using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>An item line of an order as the screen left it: units ordered and received, price and tax.</summary>
    public class PurchaseOrderItemLineContainer
    {
        public int LineNumber { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitAmount { get; set; }
        public decimal? UnitAmountForeign { get; set; }
        public bool IsInventory { get; set; }
        public decimal UnitReceived { get; set; }
        public decimal PurchaseOrderUnitCount { get; set; }
        public bool IsTaxExclusive { get; set; }
        public decimal Amount { get; set; }
        public decimal? AmountForeign { get; set; }
        public ITaxCodeLookup TaxCode { get; set; }
    }
}
