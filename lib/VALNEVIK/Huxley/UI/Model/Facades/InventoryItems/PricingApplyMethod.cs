namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>Which items a pricing shortcut changes.</summary>
    public enum PricingApplyMethod
    {
        Ignore,
        Selected,
        All
    }
}
