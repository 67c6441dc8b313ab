using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface ISaleOrder : ISaleBase
    {
        /// <summary>What is still to be paid on the order.</summary>
        decimal BalanceDue { get; }
        SaleOrderStatus Status { get; set; }
        /// <summary>The invoice whose items not yet shipped this order holds, if it was made for a back order.</summary>
        string BackOrderedEventId { get; set; }
        IList<ISaleLineBase> Lines { get; }
        /// <summary>The deposits paid on the order.</summary>
        MutableAmount PaidToDate { get; }
        decimal PaidToDateForeign { get; }
        bool IsForeignSale { get; }
        MutableAmount Amount { get; }
        MutableAmount EffectiveTaxAmount { get; }
        decimal? AmountForeign { get; }
        decimal EffectiveTaxAmountForeign { get; }
    }
}
