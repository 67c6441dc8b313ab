/*
 * Carries the receipt number, date, payer and amount; unlike the invoice print row, it has no
 * source type.
 */
using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A receipt waiting to be printed.</summary>
    public interface IPrintReceiptsSummary
    {
        int Id { get; }
        string ReceiptNumber { get; }
        DateTime Date { get; }
        string Payer { get; }
        decimal Amount { get; }
    }
}
