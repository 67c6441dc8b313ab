/*
 * The twelve base kinds take 0 to 11 in order, and every later member aliases one of them. For
 * example, SpendMoney and CashPayment both equal 0, and GeneralJournal and MakeGeneralJournalEntry
 * both equal 2.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kind of transaction a recurring template creates; the screens name some kinds two ways.</summary>
    public enum TemplateType
    {
        SpendMoneyAccountTransaction,
        ReceiveMoneyAccountTransaction,
        JournalTransactionTransaction,
        TransferMoneyTransaction,
        TransferMoneyEvent,
        SaleInvoiceSubTransaction,
        SaleOrderSubTransaction,
        SaleQuoteSubTransaction,
        PurchaseBillSubTransaction,
        PurchaseOrderSubTransaction,
        PurchaseQuoteSubTransaction,
        Scheduled,
        SpendMoney = SpendMoneyAccountTransaction,
        ReceiveMoney = ReceiveMoneyAccountTransaction,
        GeneralJournal = JournalTransactionTransaction,
        MakeGeneralJournalEntry = JournalTransactionTransaction,
        /// <summary>
        /// TransferMoney equals 3, while TransferMoneyEvent is a separate 4. An aliased value has
        /// several names and ToString may return any of them, so compare values, not names.
        /// </summary>
        TransferMoney = TransferMoneyTransaction,
        CashPayment = SpendMoneyAccountTransaction,
        PurchaseInvoice = PurchaseBillSubTransaction,
        PurchaseOrder = PurchaseOrderSubTransaction,
        PurchaseOrderEvents = PurchaseOrderSubTransaction,
        PurchaseQuote = PurchaseQuoteSubTransaction,
        Order = SaleOrderSubTransaction,
        RecurringInvoice = SaleInvoiceSubTransaction
    }
}
