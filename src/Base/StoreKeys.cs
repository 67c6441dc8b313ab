namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>The names under which screens keep values in the session store.</summary>
    public enum StoreKeys
    {
        Activity_LogSummary_FromDate,
        Activity_LogSummary_ToDate,
        ContactLogListFromDate,
        ContactLogListToDate,
        ItemRegister_FromDate,
        ItemRegister_Item,
        ItemRegister_SearchBy,
        ItemRegister_ToDate,
        LastUsedRecordJournaTaxInclusive,
        LastUsedRecordJournalDateOccurred,
        OnlineTimerCardID,
        TaxCodeFacade_LastUsedCodeType,
        TaxCodeFacade_LastUsedCollectedAccountId,
        TaxCodeFacade_LastUsedLinkedCardId,
        TaxCodeFacade_LastUsedPayedAccountId,
        TimeBilling_IncomeAccountId,
        TimeBilling_SoldTaxCodeId,
    }
}
