using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>An inventory adjustment: changes to items' quantities and values on hand, against adjustment accounts.</summary>
    public interface IInventoryAdjustmentEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime DateOccurred { get; set; }
        string Memo { get; set; }
        int? CategoryId { get; set; }
        IList<IInventoryAdjustmentEventLine> Lines { get; set; }
    }
}
