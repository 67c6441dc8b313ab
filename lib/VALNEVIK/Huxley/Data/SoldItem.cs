/*
 * Selling details for an item: base price, selling unit, units per selling unit, tax code and
 * basis, and a price matrix that starts empty.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class SoldItem : ISoldItem
    {
        public decimal? BaseSellingPrice { get; set; }
        public string SellingUnitOfMeasure { get; set; }
        public double? NumberItemsPerSellingUnit { get; set; }
        public int? SellTaxCodeId { get; set; }
        public bool IsInclusive { get; set; }
        public int? TaxBasisPriceLevelId { get; set; }
        public CalculateSalesTaxOn CalcSalesTaxOn { get; set; }
        public IList<IPriceMatrixLine> PriceMatrix { get; set; } = new List<IPriceMatrixLine>();

        /// <summary>
        /// Creates a new PriceMatrixLine without adding it to PriceMatrix.
        /// </summary>
        public IPriceMatrixLine GetNewPriceMatrixLine()
        {
            return new PriceMatrixLine();
        }
    }
}
