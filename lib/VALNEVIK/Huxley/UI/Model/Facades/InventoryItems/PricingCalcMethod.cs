namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>How a shortcut price is worked out from the cost.</summary>
    public enum PricingCalcMethod
    {
        GrossProfitDollars,
        PercentMargin,
        PercentMarkup
    }
}
