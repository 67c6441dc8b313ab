using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Items of an order received from the supplier before the bill.</summary>
    public interface IReceiveItemEvent : IBusinessEventBase
    {
        int PurchaseOrderId { get; set; }
        DateTime DateOccurred { get; set; }
        IList<IReceiveItemEventLine> Lines { get; }
    }
}
