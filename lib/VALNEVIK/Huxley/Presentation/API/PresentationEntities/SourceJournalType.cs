namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The journal a posted line belongs to.</summary>
    public enum SourceJournalType
    {
        Undefined,
        GeneralJournal,
        Receipt,
        Spend,
        CustomerReceipt,
        SupplierPayment,
        TrialBalance
    }
}
