using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A bill owed to a supplier on the to-do list.</summary>
    public interface IOpenPurchaseList
    {
        int Id { get; }
        int CardId { get; }
        string CardName { get; }
        string PurchaseNumber { get; }
        string SupplierInvoiceNumber { get; }
        DateTime Date { get; }
        DateTime DueDate { get; }
        int DaysOverdue { get; }
        decimal BalanceDue { get; }
        /// <summary>The last day the early payment discount may be taken.</summary>
        DateTime DiscountDate { get; }
        decimal DiscountAmount { get; }
        int? ForeignCurrencyId { get; }
        string ForeignCurrencyCode { get; }
    }
}
