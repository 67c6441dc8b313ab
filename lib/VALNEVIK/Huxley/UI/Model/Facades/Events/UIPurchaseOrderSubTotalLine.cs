/*
 * Exposes a purchase order subtotal line through IUIObject<IPurchaseOrderSubTotalLine>.
 * BusinessObject casts the base's line back to the subtotal type, and InjectBusinessObject passes
 * a new line to the base, so both views share one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A subtotal of the lines above it, back to the previous subtotal.</summary>
    public class UIPurchaseOrderSubTotalLine : UIPurchaseOrderLineBase, IUIObject<IPurchaseOrderSubTotalLine>
    {
        public UIPurchaseOrderSubTotalLine(IPurchaseOrderSubTotalLine line) : base(line)
        {
        }

        IPurchaseOrderSubTotalLine IUIObject<IPurchaseOrderSubTotalLine>.BusinessObject => (IPurchaseOrderSubTotalLine)BusinessObject;

        void IUIObject<IPurchaseOrderSubTotalLine>.InjectBusinessObject(IPurchaseOrderSubTotalLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
