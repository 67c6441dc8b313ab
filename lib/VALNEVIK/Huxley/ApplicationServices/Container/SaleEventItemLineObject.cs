using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>An item line of an invoice being entered, with the units of it back-ordered.</summary>
    public class SaleEventItemLineObject
    {
        public ISaleEventItemLine ItemLine { get; set; }
        public decimal UnitBackOrder { get; set; }
        public bool IsTaxExclusive { get; set; }
        public bool IsItemInventoried { get; set; }
        public ILocationLookup Location { get; set; }
    }
}
