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
        [Newtonsoft.Json.JsonIgnore]
        public MutableAmount PaidToDate => new MutableAmount(() => AmountPaid, v => AmountPaid = v);
        public decimal PaidToDateForeign { get; set; }
        IEnumerable<IPurchaseOrderLine> IPurchaseOrder.Lines => new PurchaseLineView<IPurchaseOrderLine>(Lines);
    }
}
