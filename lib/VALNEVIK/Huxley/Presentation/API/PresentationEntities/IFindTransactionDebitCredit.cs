/*
 * Each row carries both the integer and Guid keys of its business event. Debit and Credit are
 * separate decimals. Src is a string, while SourceJournal and BusinessEventType are enums.
 * IsPeriod13 goes with the Period13Options filter the searches take.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A posted journal line as a find-transactions row.</summary>
    public interface IFindTransactionDebitCredit
    {
        int BusinessEventId { get; }
        Guid BusinessEventUid { get; }
        string Src { get; }
        string IdNumber { get; }
        DateTime Date { get; }
        string Memo { get; }
        string Payee { get; }
        decimal Debit { get; }
        decimal Credit { get; }
        bool IsVoid { get; }
        bool IsPeriod13 { get; }
        SourceJournalType SourceJournal { get; }
        VALNEVIK.Huxley.API.Enums.BusinessEventOfType BusinessEventType { get; }
    }
}
