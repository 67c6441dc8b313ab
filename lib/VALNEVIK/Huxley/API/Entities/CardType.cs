namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The kind of contact a card records. Vendor is the same kind as Supplier.</summary>
    public enum CardType
    {
        Customer,
        Supplier,
        Vendor = Supplier,
        CardSupplier = Supplier,
        Employee,
        Individual = Employee,
        Personal,
        Any,
        Unknown = -1,
        Undefined = -2,
        _NONE = -3
    }
}
