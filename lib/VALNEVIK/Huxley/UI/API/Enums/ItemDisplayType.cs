namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The tabs of the item screen whose details are filled in when first shown.</summary>
    public enum ItemDisplayType
    {
        Default,
        Buying,
        Selling,
        Inventory
    }
}
