namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>What becomes of the items received against an order when it is recorded.</summary>
    public enum SavePurchaseOrderReceiveItem
    {
        Save
    }
}
