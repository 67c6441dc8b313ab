namespace VALNEVIK.Huxley.UI.Controllers.Base
{
    /// <summary>The names under which screens keep values in the session store.</summary>
    public enum StoreKeys
    {
        ItemRegister_FromDate,
        ItemRegister_Item,
        ItemRegister_SearchBy,
        ItemRegister_ToDate,
        LastUsedRecordJournaTaxInclusive,
        LastUsedRecordJournalDateOccurred,
        TaxCodeFacade_LastUsedCodeType,
        TaxCodeFacade_LastUsedCollectedAccountId,
        TaxCodeFacade_LastUsedLinkedCardId,
        TaxCodeFacade_LastUsedPayedAccountId,
    }
}
