namespace VALNEVIK.Huxley.API.Enums
{
    public enum InTrayDocumentType
    {
        PhysicalDocument,
        SupplierInvoice,
        Payment,
        PurchaseOrder,
        Bill = SupplierInvoice,
        Invoice,
        SalesOrder,
        SalesQuote
    }
}
