/*
 * Exposes a purchase order heading line through IUIObject<IPurchaseOrderHeaderLine>. The explicit
 * BusinessObject casts the base's line back, and the explicit InjectBusinessObject passes the line
 * on to the base's InjectBusinessObject.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A heading among the lines.</summary>
    public class UIPurchaseOrderHeaderLine : UIPurchaseOrderLineBase, IUIObject<IPurchaseOrderHeaderLine>
    {
        public UIPurchaseOrderHeaderLine(IPurchaseOrderHeaderLine line) : base(line)
        {
        }

        IPurchaseOrderHeaderLine IUIObject<IPurchaseOrderHeaderLine>.BusinessObject => (IPurchaseOrderHeaderLine)BusinessObject;

        void IUIObject<IPurchaseOrderHeaderLine>.InjectBusinessObject(IPurchaseOrderHeaderLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
