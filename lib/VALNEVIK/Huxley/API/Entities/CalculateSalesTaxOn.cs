namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Which price an item's sales tax is worked out on.</summary>
    public enum CalculateSalesTaxOn
    {
        TaxOnRequestedSellingPrice,
        TaxOnPriceLevel
    }
}
