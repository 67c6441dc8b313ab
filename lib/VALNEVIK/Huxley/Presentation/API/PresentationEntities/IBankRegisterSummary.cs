using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of an account's register: one journal line of the account with the balance after it.</summary>
    public interface IBankRegisterSummary
    {
        Guid Uid { get; }
        int BusinessEventId { get; }
        SourceJournalType SourceJournal { get; }
        DateTime Date { get; }
        string IdNumber { get; }
        string CardName { get; }
        string Memo { get; }
        decimal Deposit { get; }
        decimal Withdrawal { get; }
        decimal Balance { get; }
        bool IsReconciled { get; }
    }
}
