using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>An item line of a bill as the screen left it: units, price, discount, tax and what was received of it before.</summary>
    public class PurchaseEventItemLineContainer
    {
        public IPurchaseLineBase ItemLine { get; set; }
        public bool IsTaxExclusive { get; set; }
        public decimal PercentDiscount { get; set; }
        public VALNEVIK.Huxley.Presentation.API.PresentationEntities.ITaxCodeLookup TaxCode { get; set; }
        public decimal UnitAmount { get; set; }
        public decimal? UnitAmountForeign { get; set; }
        public decimal UnitBackOrder { get; set; }
        public decimal UnitCount { get; set; }
        public decimal UnitReceivedFromPurchases { get; set; }
    }
}
