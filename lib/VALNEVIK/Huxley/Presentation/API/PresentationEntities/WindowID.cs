/*
 * Members take consecutive values from mnuZero at 0 up to PriceRelatedToReturns at 28, with
 * Unknown at -1 and PayBills aliasing PayBill at 10. Each screen's number therefore follows from
 * its position, and inserting a member changes every later one.
 * IReconcileTransactionJournalLineSummary holds this enum as a nullable CreatedByScreen.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The screens a business event can be created by, stored with the event as a number.</summary>
    public enum WindowID
    {
        Unknown = -1,
        mnuZero = 0,
        SpendMoney,
        ReceiveMoney,
        EnterSales,
        EnterPurchases,
        RecordJournal,
        TransferMoney,
        ApplyReceiveMoney,
        ApplySpendMoney,
        ReceivePayment,
        PayBill,
        PayEmployees,
        InventoryAdjustment,
        BuildFinishedGoods,
        UnsettledSaleInvoice,
        UnsettledPurchaseBill,
        UnsettledTransactionInbox,
        ActiveServiceSubscriptions,
        ManageTransferAccountTransaction,
        ManageTransferAccountTransactionPurge,
        MatchBankFeedTransactions,
        SaleInvoicePurge,
        PurchaseBillPurge,
        PurchaseBillFromReceiveItemsPurge,
        PurchaseBillFromReceiveServicesPurge,
        PurchaseBillFromOrderItemsPurge,
        ApplyReceiveMoneyPurge,
        ApplySpendMoneyPurge,
        PriceRelatedToReturns,
        PayBills = PayBill
    }
}
