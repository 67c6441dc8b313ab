namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The layout a supplier's purchases start in; the values are those of the company's default purchase layout.</summary>
    public enum PurchaseLayoutType
    {
        NoLayout = 0,
        Service = 1,
        Column = 2,
        ItemForKit = 3,
        Transaction = 4
    }
}
