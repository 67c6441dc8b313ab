using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An open purchase order that can be printed.</summary>
    public interface IPrintPurchasesSummary
    {
        int Id { get; }
        string PurchaseNumber { get; }
        string SupplierName { get; }
        DateTime Date { get; }
        DateTime DueDate { get; }
        decimal Amount { get; }
    }
}
