using System;
using System.Collections.Generic;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A move of items' stock between locations: for each item the lines total nil.</summary>
    public interface IInventoryMoveEvent : IBusinessEventBase
    {
        new string EventId { get; set; }
        DateTime InventoryDateOccurred { get; set; }
        string Memo { get; set; }
        IList<IInventoryMoveEventLine> Lines { get; set; }
    }
}
