using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    /// <summary>An order placed with the supplier, posted only when the items are received as a bill.</summary>
    public class PurchaseOrder : Purchase, IPurchaseOrder
    {
        public DocumentAction DocumentAction { get; set; }
        public IDictionary<string, PropertyObject> Properties { get; set; } = new Dictionary<string, PropertyObject>();
        IEnumerable<IPurchaseOrderLine> IPurchaseOrder.Lines => LineViews<IPurchaseOrderLine>();
    }
}
