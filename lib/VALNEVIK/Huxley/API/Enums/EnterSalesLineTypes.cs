namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>What a line of a sale is: an amount sold, a heading, the running subtotal, or the freight charged.</summary>
    public enum EnterSalesLineTypes
    {
        Normal,
        Header,
        SubTotal,
        Freight,
        Standard = Normal,
        Subtotal = SubTotal
    }
}
