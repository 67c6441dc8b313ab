namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Kinds of stock set aside in an inventory pool.</summary>
    public enum InventoryPoolType
    {
        WIPInventoryPool,
        WIPInventoryPoolAfterWipPoolCancel
    }
}
