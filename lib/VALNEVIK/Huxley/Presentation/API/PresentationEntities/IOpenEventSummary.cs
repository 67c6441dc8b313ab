using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A sale or purchase with a balance still owing: when it falls due and how much of it is overdue.</summary>
    public interface IOpenEventSummary
    {
        int Id { get; }
        int CardId { get; }
        DateTime DueDate { get; }
        decimal BalanceDue { get; }
        decimal Overdue { get; }
    }
}
