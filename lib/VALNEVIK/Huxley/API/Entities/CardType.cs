namespace VALNEVIK.Huxley.API.Entities
{
    public enum CardType
    {
        Customer,
        Supplier,
        Vendor = Supplier,
        Employee,
        Personal,
        Any,
        Unknown = -1,
        Undefined = -2
    }
}
