using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An open purchase order on the to-do list, to be made a bill.</summary>
    public interface IPurchaseOrderList
    {
        int Id { get; }
        int CardId { get; }
        string CardName { get; }
        string PurchaseNumber { get; }
        DateTime Date { get; }
        DateTime? PromisedDate { get; }
        decimal TotalAmount { get; }
        /// <summary>The deposits paid on the order.</summary>
        decimal AmountPaid { get; }
        decimal BalanceDue { get; }
    }
}
