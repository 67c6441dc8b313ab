namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>Which kind of purchase a printed form is for.</summary>
    public enum FormPurchaseStatus
    {
        Bill,
        Order,
        Quote,
        Invoice,
        Paid,
        PurchaseOrder,
        ReceiveItem
    }
}
