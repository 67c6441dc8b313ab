namespace VALNEVIK.Huxley.RF.API.FormTemplates.Parameters.Invoices
{
    /// <summary>The layout of the sale a form is printed for.</summary>
    public enum FormInvoiceType
    {
        ProductInvoice,
        ServiceInvoice,
        TimeBillingInvoice,
        ProductOrder,
        Professional,
        Item = ProductInvoice,
        Service = ServiceInvoice,
        TimeBilling = TimeBillingInvoice
    }
}
