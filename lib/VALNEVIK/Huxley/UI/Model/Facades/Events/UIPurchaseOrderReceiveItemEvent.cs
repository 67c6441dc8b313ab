using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An order whose items are being received: its item lines carry the units received.</summary>
    public class UIPurchaseOrderReceiveItemEvent : UIPurchaseOrderPayment
    {
        public UIPurchaseOrderReceiveItemEvent()
        {
        }

        public UIPurchaseOrderReceiveItemEvent(IPurchaseOrder businessObject) : base(businessObject)
        {
        }

        public override string PurchaseType => "ReceiveItem";

        /// <summary>The item lines of the order, as lines of what is received.</summary>
        public new IList<UIPurchaseOrderReceiveItemEventLine> Lines =>
            base.Lines.OfType<UIPurchaseOrderReceiveItemEventLine>().ToList();

        public UIPurchaseOrderFreightLine FreightLine => GetFreightLine() as UIPurchaseOrderFreightLine;

        protected override UIPurchaseOrderLineBase WrapLine(VALNEVIK.Huxley.API.Entities.Lines.IPurchaseLineBase line)
        {
            var orderLine = line as VALNEVIK.Huxley.API.Entities.Lines.IPurchaseOrderItemLine;
            if (line.LineType == VALNEVIK.Huxley.API.Enums.EnterPurchasesLineTypes.Transaction && line.ItemId.HasValue && orderLine != null)
            {
                return new UIPurchaseOrderReceiveItemEventLine(orderLine);
            }
            return base.WrapLine(line);
        }
    }
}
