/*
 * Shows a purchase order as the receipt of its items. WrapLine wraps each transaction line that
 * carries an item as a UIPurchaseOrderReceiveItemEventLine, and the new Lines hides the base list
 * behind a BindingList holding just those lines. That list is built on first read and is rebuilt
 * from the base list's ListChanged events. InjectBusinessObject drops it, so the next read builds
 * it again for the new order.
 */
using System.Collections.Generic;
using System.ComponentModel;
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

        private BindingList<UIPurchaseOrderReceiveItemEventLine> _itemLines;

        public override string PurchaseType => "ReceiveItem";

        public override void InjectBusinessObject(IPurchaseOrder businessObject)
        {
            // The cache is cleared before the base takes the new order, so that Lines is never
            // served from the previous order's lines.
            _itemLines = null;
            base.InjectBusinessObject(businessObject);
        }

        /// <summary>The item lines of the order, as lines of what is received: one list, kept in step as lines are added to or taken off the order.</summary>
        public new IList<UIPurchaseOrderReceiveItemEventLine> Lines
        {
            get
            {
                if (_itemLines == null)
                {
                    // AllowRemove is false, so a bound grid cannot delete rows here. Lines leave
                    // this list only when the base list drops them.
                    var itemLines = _itemLines = new BindingList<UIPurchaseOrderReceiveItemEventLine> { AllowRemove = false };
                    var lines = base.Lines;
                    ListChangedEventHandler fill = (sender, e) =>
                    {
                        // An edit to one line does not change which lines are present, so every
                        // change type except ItemChanged triggers a full rebuild.
                        if (e.ListChangedType != ListChangedType.ItemChanged)
                        {
                            // Events are muted while the list is cleared and refilled.
                            // ResetBindings then sends a single Reset, so bound views refresh once
                            // instead of once per line.
                            itemLines.RaiseListChangedEvents = false;
                            itemLines.Clear();
                            foreach (var line in lines.OfType<UIPurchaseOrderReceiveItemEventLine>())
                            {
                                itemLines.Add(line);
                            }
                            itemLines.RaiseListChangedEvents = true;
                            itemLines.ResetBindings();
                        }
                    };
                    lines.ListChanged += fill;
                    // Running the handler once with a Reset fills the list now from the lines
                    // already on the order.
                    fill(lines, new ListChangedEventArgs(ListChangedType.Reset, -1));
                }
                return _itemLines;
            }
        }

        public UIPurchaseOrderFreightLine FreightLine => GetFreightLine() as UIPurchaseOrderFreightLine;

        protected override UIPurchaseOrderLineBase WrapLine(VALNEVIK.Huxley.API.Entities.Lines.IPurchaseLineBase line)
        {
            var orderLine = line as VALNEVIK.Huxley.API.Entities.Lines.IPurchaseOrderItemLine;
            // A transaction line with an ItemId that is also an IPurchaseOrderItemLine is wrapped
            // as a received line. Every other line keeps the base wrapping.
            if (line.LineType == VALNEVIK.Huxley.API.Enums.EnterPurchasesLineTypes.Transaction && line.ItemId.HasValue && orderLine != null)
            {
                return new UIPurchaseOrderReceiveItemEventLine(orderLine);
            }
            return base.WrapLine(line);
        }
    }
}
