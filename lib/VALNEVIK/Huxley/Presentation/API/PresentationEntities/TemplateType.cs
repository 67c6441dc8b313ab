namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kind of transaction a recurring template creates.</summary>
    public enum TemplateType
    {
        SpendMoneyAccountTransaction,
        ReceiveMoneyAccountTransaction,
        JournalTransactionTransaction,
        GeneralJournal,
        TransferMoneyTransaction,
        SaleInvoiceSubTransaction,
        SaleOrderSubTransaction,
        SaleQuoteSubTransaction,
        PurchaseBillSubTransaction,
        PurchaseOrderSubTransaction,
        PurchaseQuoteSubTransaction,
        ReceiveMoney
    }
}
