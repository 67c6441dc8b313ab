namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>The views of the transaction journal: by journal, cash or accrual basis, the trial balance and every transaction.</summary>
    public enum TransactionJournalSubType
    {
        AllFinancialTransactions,
        ReceiptsCashBasis,
        ReceiptsAccrualBasis,
        DisbursementsCashBasis,
        DisbursementsAccrualBasis,
        PurchasesCashBasis,
        TrialBalance,
        Transactions
    }
}
