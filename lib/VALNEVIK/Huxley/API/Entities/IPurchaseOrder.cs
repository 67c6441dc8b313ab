using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    public interface IPurchaseOrder : IPurchaseBase
    {
        IEnumerable<IPurchaseOrderLine> Lines { get; }
        decimal TotalAmount { get; }
        int? AccountId { get; set; }
        /// <summary>The deposits paid on the order.</summary>
        MutableAmount PaidToDate { get; }
        decimal PaidToDateForeign { get; }
    }
}
