namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The kind of document the purchases screen opens on.</summary>
    public enum EnterPurchasesFormType
    {
        PurchaseBill,
        PurchaseOrder,
        PurchaseQuote,
        ReceiveItem,
        Bill = PurchaseBill,
        BillForm = PurchaseBill,
        Order = PurchaseOrder,
        OrderForm = PurchaseOrder,
        Quote = PurchaseQuote,
        QuoteForm = PurchaseQuote,
        ReceiveItems = ReceiveItem,
        ReceiveItemForm = ReceiveItem
    }
}
