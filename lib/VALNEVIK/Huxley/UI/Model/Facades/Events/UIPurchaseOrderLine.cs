/*
 * Exposes a non-item purchase order line through IUIObject<IPurchaseOrderFinancialLine> and as an
 * IUIDateLine. The explicit BusinessObject casts the stored line back to that type, and
 * InjectBusinessObject hands a new line to the base method.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A service, professional or miscellaneous line: a description and an amount.</summary>
    public class UIPurchaseOrderLine : UIPurchaseOrderFinancialLine, IUIDateLine, IUIObject<IPurchaseOrderFinancialLine>
    {
        public UIPurchaseOrderLine(IPurchaseOrderFinancialLine line) : base(line)
        {
        }

        IPurchaseOrderFinancialLine IUIObject<IPurchaseOrderFinancialLine>.BusinessObject => (IPurchaseOrderFinancialLine)BusinessObject;

        void IUIObject<IPurchaseOrderFinancialLine>.InjectBusinessObject(IPurchaseOrderFinancialLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
