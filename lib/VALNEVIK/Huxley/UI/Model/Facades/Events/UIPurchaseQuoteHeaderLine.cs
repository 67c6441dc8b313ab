/*
 * Exposes a quote heading line through IUIObject<IPurchaseQuoteHeaderLine>. The explicit
 * BusinessObject casts the base's line back, and the explicit InjectBusinessObject passes the line
 * on to the base's InjectBusinessObject.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A heading among the lines.</summary>
    public class UIPurchaseQuoteHeaderLine : UIPurchaseQuoteLineBase, IUIObject<IPurchaseQuoteHeaderLine>
    {
        public UIPurchaseQuoteHeaderLine(IPurchaseQuoteHeaderLine line) : base(line)
        {
        }

        IPurchaseQuoteHeaderLine IUIObject<IPurchaseQuoteHeaderLine>.BusinessObject => (IPurchaseQuoteHeaderLine)BusinessObject;

        void IUIObject<IPurchaseQuoteHeaderLine>.InjectBusinessObject(IPurchaseQuoteHeaderLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
