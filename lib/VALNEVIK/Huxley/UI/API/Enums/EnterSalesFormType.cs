namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The kind of document the sales screen opens on.</summary>
    public enum EnterSalesFormType
    {
        SaleInvoice,
        SaleOrder,
        SaleQuote,
        Item,
        Service,
        TimeBilling,
        Invoice = SaleInvoice,
        Order = SaleOrder,
        Quote = SaleQuote,
        SaleEvent = SaleInvoice
    }
}
