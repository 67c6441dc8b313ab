/*
 * One price matrix entry: the price a given price level charges for a given quantity.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class PriceMatrixLine : IPriceMatrixLine
    {
        public int PriceLevelId { get; set; }
        public double Quantity { get; set; }
        public decimal PriceForQuantity { get; set; }
    }
}
