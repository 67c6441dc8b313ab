using System;

namespace VALNEVIK.Huxley.API.Projections
{
    /// <summary>A bill as listed for linking a document to it.</summary>
    public interface IPurchaseEventProjection
    {
        int Id { get; }
        Guid? EventUid { get; }
        Guid? LifecycleUid { get; }
        DateTime DateOccurred { get; }
        string PurchaseNumber { get; }
        string SupplierInvoiceNumber { get; }
        string SupplierName { get; }
        decimal Amount { get; }
        decimal BalanceDue { get; }
        bool HasDocument { get; }
    }
}
