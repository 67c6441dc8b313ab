/*
 * Exposes a quote subtotal line through IUIObject<IPurchaseQuoteSubTotalLine>. BusinessObject
 * casts the base's line back to the subtotal type, and InjectBusinessObject hands a new line to
 * the base, so both views share one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A subtotal of the lines above it, back to the previous subtotal.</summary>
    public class UIPurchaseQuoteSubTotalLine : UIPurchaseQuoteLineBase, IUIObject<IPurchaseQuoteSubTotalLine>
    {
        public UIPurchaseQuoteSubTotalLine(IPurchaseQuoteSubTotalLine line) : base(line)
        {
        }

        IPurchaseQuoteSubTotalLine IUIObject<IPurchaseQuoteSubTotalLine>.BusinessObject => (IPurchaseQuoteSubTotalLine)BusinessObject;

        void IUIObject<IPurchaseQuoteSubTotalLine>.InjectBusinessObject(IPurchaseQuoteSubTotalLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
