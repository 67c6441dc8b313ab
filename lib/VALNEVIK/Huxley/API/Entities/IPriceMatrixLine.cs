namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The price of an item at one price level from a quantity on.</summary>
    public interface IPriceMatrixLine
    {
        int PriceLevelId { get; set; }
        double Quantity { get; set; }
        decimal PriceForQuantity { get; set; }
    }
}
