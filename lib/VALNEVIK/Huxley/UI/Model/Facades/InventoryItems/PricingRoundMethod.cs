namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>Which way a shortcut price is rounded to its step.</summary>
    public enum PricingRoundMethod
    {
        RoundDown,
        RoundToNearest,
        RoundUp
    }
}
