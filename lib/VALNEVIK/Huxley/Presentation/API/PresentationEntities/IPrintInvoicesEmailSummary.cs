using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A sale waiting to be e-mailed, with its customer's card addresses and its own e-mail text, if any.</summary>
    public interface IPrintInvoicesEmailSummary : IPrintEmailSummary
    {
        int Id { get; }
        int CardId { get; }
        Guid Uid { get; }
        PrintSource Type { get; }
        string InvoiceNumber { get; }
        DateTime Date { get; }
        string CustomerName { get; }
        decimal Amount { get; }
        string InvoiceStatus { get; }
        int OnlinePaymentMethod { get; }
    }
}
