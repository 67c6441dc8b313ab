using System;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A customer's open sale order on the to-do list, to be made an invoice.</summary>
    public interface ISaleOrderList
    {
        int Id { get; }
        int CardId { get; }
        string CardName { get; }
        string OrderNumber { get; }
        DateTime Date { get; }
        DateTime? PromisedDate { get; }
        decimal TotalAmount { get; }
        /// <summary>The deposits paid on the order.</summary>
        decimal AmountPaid { get; }
        decimal BalanceDue { get; }
    }
}
