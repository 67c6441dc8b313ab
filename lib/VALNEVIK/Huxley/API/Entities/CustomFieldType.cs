namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What a custom field belongs to: cards of a kind, or items.</summary>
    public enum CustomFieldType
    {
        Customer,
        Supplier,
        Employee,
        Personal,
        Item
    }
}
