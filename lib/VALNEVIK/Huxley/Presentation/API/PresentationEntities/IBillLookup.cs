namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A purchase bill row for lookups, found by its number or the supplier's invoice number.</summary>
    public interface IBillLookup : ILookupKey
    {
        string BillNumber { get; }
        string SupplierInvoice { get; }
        decimal BalanceDue { get; }
    }
}
