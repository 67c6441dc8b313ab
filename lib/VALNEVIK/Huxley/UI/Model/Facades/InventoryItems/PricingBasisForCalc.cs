namespace VALNEVIK.Huxley.UI.Model.Facades.InventoryItems
{
    /// <summary>The cost a shortcut price is worked out from.</summary>
    public enum PricingBasisForCalc
    {
        AverageCost,
        LastCost
    }
}
