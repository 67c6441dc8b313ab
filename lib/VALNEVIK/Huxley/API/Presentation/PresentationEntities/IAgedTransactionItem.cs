using System;

namespace VALNEVIK.Huxley.API.Presentation.PresentationEntities
{
    /// <summary>
    /// A sale or purchase with what is still owed on it. Sale and purchase records implement it, so
    /// the aged analysis finds them in the company file.
    /// </summary>
    public interface IAgedTransactionItem
    {
        int RecordId { get; }
        int CardId { get; }
        string Number { get; }
        DateTime Date { get; }
        DateTime DueDate { get; }
        decimal Amount { get; }
        decimal BalanceDue { get; }
    }
}
