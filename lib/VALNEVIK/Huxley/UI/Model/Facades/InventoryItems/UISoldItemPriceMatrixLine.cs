/*
 * Wraps one price matrix line for editing: a price level, the quantity it applies from, and the
 * price at that quantity. Each setter writes to the wrapped line at once and raises a change
 * notice. That wrapped line is the same object held in the sold item's line list.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    public class UISoldItemPriceMatrixLine : UIObject<IPriceMatrixLine>
    {
        public UISoldItemPriceMatrixLine()
        {
        }

        public UISoldItemPriceMatrixLine(IPriceMatrixLine line) : base(line)
        {
        }

        public int PriceLevelId
        {
            get { return BusinessObject.PriceLevelId; }
            set { BusinessObject.PriceLevelId = value; OnPropertyChanged(nameof(PriceLevelId)); }
        }

        public double Quantity
        {
            get { return BusinessObject.Quantity; }
            set { BusinessObject.Quantity = value; OnPropertyChanged(nameof(Quantity)); }
        }

        public decimal PriceForQuantity
        {
            get { return BusinessObject.PriceForQuantity; }
            set { BusinessObject.PriceForQuantity = value; OnPropertyChanged(nameof(PriceForQuantity)); }
        }
    }
}
