namespace VALNEVIK.Huxley.API.Core
{
    /// <summary>The screen a transaction was made on, as kept in its CreatedByScreen property.</summary>
    public enum CreatedByScreen
    {
        SaleDiscount = 26
    }
}
