namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A sale invoice row for lookups, found by its number or the customer's order number.</summary>
    public interface IInvoiceLookup : ILookupKey
    {
        string InvoiceNumber { get; }
        string CustomerPO { get; }
        decimal BalanceDue { get; }
    }
}
