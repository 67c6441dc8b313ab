/*
 * Exposes a heading line through IUIObject<IPurchaseEventHeaderLine>. The explicit BusinessObject
 * casts the line the base holds back to that type, and the explicit InjectBusinessObject passes
 * the line to the base's InjectBusinessObject, so both views share one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A heading among the lines.</summary>
    public class UIPurchaseEventHeaderLine : UIPurchaseEventLineBase, IUIObject<IPurchaseEventHeaderLine>
    {
        public UIPurchaseEventHeaderLine(IPurchaseEventHeaderLine line) : base(line)
        {
        }

        IPurchaseEventHeaderLine IUIObject<IPurchaseEventHeaderLine>.BusinessObject => (IPurchaseEventHeaderLine)BusinessObject;

        void IUIObject<IPurchaseEventHeaderLine>.InjectBusinessObject(IPurchaseEventHeaderLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
