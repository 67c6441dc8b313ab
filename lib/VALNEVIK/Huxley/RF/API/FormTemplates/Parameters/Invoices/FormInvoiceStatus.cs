namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>Which kind of sale a printed form is for.</summary>
    public enum FormInvoiceStatus
    {
        Invoice,
        Order,
        Quote,
        UnPaid,
        Normal,
        BackOrder,
        InvoiceOrder = Order,
        LastSaved = Order,
        Recorded = Invoice,
        PickingListOrPurchaseOrder = Order
    }
}
