/*
 * Exposes a subtotal line through IUIObject<IPurchaseEventSubTotalLine>. BusinessObject casts the
 * line held by the base back to the subtotal type, and InjectBusinessObject passes a new line on
 * to the base, so one line backs both views.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A subtotal of the lines above it, back to the previous subtotal.</summary>
    public class UIPurchaseEventSubTotalLine : UIPurchaseEventLineBase, IUIObject<IPurchaseEventSubTotalLine>
    {
        public UIPurchaseEventSubTotalLine(IPurchaseEventSubTotalLine line) : base(line)
        {
        }

        IPurchaseEventSubTotalLine IUIObject<IPurchaseEventSubTotalLine>.BusinessObject => (IPurchaseEventSubTotalLine)BusinessObject;

        void IUIObject<IPurchaseEventSubTotalLine>.InjectBusinessObject(IPurchaseEventSubTotalLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
