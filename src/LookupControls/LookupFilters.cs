/*
 * Two filter choices each for bill and invoice lookups.
 */
namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public enum BillLookupFilter
    {
        Bills, SupplierInvoice
    }
    public enum InvoiceLookupFilter
    {
        Invoices, CustomerPO
    }
}
