using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A payment whose cheque can be printed: its number, date, payee, amount and whether it was printed.</summary>
    public interface IPrintingChequeSummary
    {
        int Id { get; }
        string EventId { get; }
        DateTime Date { get; }
        string Payee { get; }
        decimal Amount { get; }
        string Memo { get; }
        bool ChequeAlreadyPrinted { get; }
    }
}
