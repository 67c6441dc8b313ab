using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How an item is sold: its base price, unit, tax and the price of each level by quantity.</summary>
    public interface ISoldItem
    {
        decimal? BaseSellingPrice { get; set; }
        string SellingUnitOfMeasure { get; set; }
        double? NumberItemsPerSellingUnit { get; set; }
        int? SellTaxCodeId { get; set; }
        bool IsInclusive { get; set; }
        /// <summary>The price level the tax is worked out on: int.MinValue the actual price, 0 the base price.</summary>
        int? TaxBasisPriceLevelId { get; set; }
        CalculateSalesTaxOn CalcSalesTaxOn { get; set; }
        IList<IPriceMatrixLine> PriceMatrix { get; }
        IPriceMatrixLine GetNewPriceMatrixLine();
    }
}
