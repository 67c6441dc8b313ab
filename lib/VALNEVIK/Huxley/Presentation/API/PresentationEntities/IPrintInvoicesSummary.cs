/*
 * Each row names its print source through the PrintSource enum from the form templates namespace,
 * along with the invoice number, date, customer and amount.
 */
using System;
using VALNEVIK.Huxley.RF.API.FormTemplates;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A sale waiting to be printed.</summary>
    public interface IPrintInvoicesSummary
    {
        int Id { get; }
        PrintSource Type { get; }
        string InvoiceNumber { get; }
        DateTime Date { get; }
        string CustomerName { get; }
        decimal Amount { get; }
    }
}
