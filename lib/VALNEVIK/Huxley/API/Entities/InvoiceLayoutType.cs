namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>The layout a customer's sales start in; the values are those of the company's default sale layout.</summary>
    public enum InvoiceLayoutType
    {
        Service = 0,
        Item = 1,
        Professional = 2,
        Miscellaneous = 3,
        Careful = 4
    }
}
