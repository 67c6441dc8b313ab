/*
 * Exposes a non-item financial line through IUIObject<IPurchaseEventFinancialLine> and marks it as
 * an IUIDateLine. The explicit BusinessObject casts the stored line back, and the explicit
 * InjectBusinessObject hands the line to the base's InjectBusinessObject.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A service, professional or miscellaneous line: a description and an amount.</summary>
    public class UIPurchaseEventLine : UIPurchaseEventFinancialLine, IUIDateLine, IUIObject<IPurchaseEventFinancialLine>
    {
        public UIPurchaseEventLine(IPurchaseEventFinancialLine line) : base(line)
        {
        }

        IPurchaseEventFinancialLine IUIObject<IPurchaseEventFinancialLine>.BusinessObject => (IPurchaseEventFinancialLine)BusinessObject;

        void IUIObject<IPurchaseEventFinancialLine>.InjectBusinessObject(IPurchaseEventFinancialLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
