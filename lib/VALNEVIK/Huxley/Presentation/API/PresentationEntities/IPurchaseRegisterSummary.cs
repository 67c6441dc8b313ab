using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A row of the purchases register: a bill, order or quote with its supplier and amounts.</summary>
    public interface IPurchaseRegisterSummary
    {
        int Id { get; }
        Guid Uid { get; }
        PurchaseRegisterType PurchaseType { get; }
        PurchaseRegisterStatus Status { get; }
        int? CreatedByScreen { get; }
        string ForeignCurrencyCode { get; }
        string PurchaseNumber { get; }
        string SupplierInvoiceNumber { get; }
        DateTime Date { get; }
        int? CardId { get; }
        string SupplierName { get; }
        decimal Amount { get; }
        decimal BalanceDue { get; }
        string Memo { get; }
    }
}
