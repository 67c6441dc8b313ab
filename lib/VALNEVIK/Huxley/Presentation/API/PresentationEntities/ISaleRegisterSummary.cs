using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the sales register: an invoice, order or quote with its customer and amounts.</summary>
    public interface ISaleRegisterSummary
    {
        int Id { get; }
        Guid Uid { get; }
        string SaleType { get; }
        SaleRegisterType Type { get; }
        SaleRegisterStatus Status { get; }
        int? CreatedByScreen { get; }
        int? ForeignCurrencyId { get; }
        string InvoiceNumber { get; }
        DateTime Date { get; }
        DateTime DateOccurred { get; }
        int? CardId { get; }
        string CustomerName { get; }
        string CustomerPO { get; }
        decimal Amount { get; }
        decimal BalanceDue { get; }
        string Memo { get; }
    }
}
