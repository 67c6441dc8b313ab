/*
 * Carries Date, DueDate and DaysOverdue as an int in its own right, so the overdue count is
 * supplied with the row, not worked out from the dates.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An overdue sale of the to-do list.</summary>
    public interface IOpenSaleList
    {
        int Id { get; }
        int CardId { get; }
        string CardName { get; }
        string InvoiceNumber { get; }
        DateTime Date { get; }
        DateTime DueDate { get; }
        int DaysOverdue { get; }
        decimal BalanceDue { get; }
    }
}
