namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The kind of document the purchases screen opens on.</summary>
    public enum EnterPurchasesFormType
    {
        Bill,
        Order,
        Quote,
        ReceiveItem,
        PurchaseBill = Bill,
        BillForm = Bill,
        PurchaseOrder = Order,
        OrderForm = Order,
        PurchaseQuote = Quote,
        QuoteForm = Quote,
        ReceiveItems = ReceiveItem,
        ReceiveItemForm = ReceiveItem
    }
}
