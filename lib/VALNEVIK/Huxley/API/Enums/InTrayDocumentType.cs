/*
 * Kinds of in-tray document; Bill is an alias sharing SupplierInvoice's value.
 */
namespace VALNEVIK.Huxley.API.Enums
{
    public enum InTrayDocumentType
    {
        PhysicalDocument,
        SupplierInvoice,
        Payment,
        PurchaseOrder,
        Invoice,
        SalesOrder,
        SalesQuote,
        Bill = SupplierInvoice,
    }
}
