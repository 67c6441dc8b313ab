namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The kind of document the purchases screen opens on.</summary>
    public enum EnterPurchasesFormType
    {
        PurchaseBill,
        PurchaseOrder,
        PurchaseQuote,
        Bill = PurchaseBill
    }
}
