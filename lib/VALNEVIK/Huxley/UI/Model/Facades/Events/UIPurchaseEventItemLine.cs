/*
 * Exposes an item line through IUIObject<IPurchaseEventItemLine> on top of the financial-line
 * base. BusinessObject casts the base's line back to the item type, and InjectBusinessObject
 * passes a new line to the base, so the typed and untyped views always share one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item line: units of an item at its price, less a discount.</summary>
    public class UIPurchaseEventItemLine : UIPurchaseEventFinancialLine, IUIPurchaseItemLine, IUIObject<IPurchaseEventItemLine>
    {
        public UIPurchaseEventItemLine(IPurchaseEventItemLine line) : base(line)
        {
        }

        IPurchaseEventItemLine IUIObject<IPurchaseEventItemLine>.BusinessObject => (IPurchaseEventItemLine)BusinessObject;

        void IUIObject<IPurchaseEventItemLine>.InjectBusinessObject(IPurchaseEventItemLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
