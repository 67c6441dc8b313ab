/*
 * Exposes a quote item line through IUIObject<IPurchaseQuoteItemLine> on top of the financial-line
 * base. BusinessObject casts the stored line back to the item type, and InjectBusinessObject hands
 * a new line to the base, so one line backs both views.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item line: units of an item at its price, less a discount.</summary>
    public class UIPurchaseQuoteItemLine : UIPurchaseQuoteFinancialLine, IUIPurchaseItemLine, IUIObject<IPurchaseQuoteItemLine>
    {
        public UIPurchaseQuoteItemLine(IPurchaseQuoteItemLine line) : base(line)
        {
        }

        IPurchaseQuoteItemLine IUIObject<IPurchaseQuoteItemLine>.BusinessObject => (IPurchaseQuoteItemLine)BusinessObject;

        void IUIObject<IPurchaseQuoteItemLine>.InjectBusinessObject(IPurchaseQuoteItemLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
