namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>How a shortcut price is stepped.</summary>
    public enum PricingMethod
    {
        DollarAccount,
        RoundTo,
        EndWith
    }
}
