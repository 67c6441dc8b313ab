/*
 * Exposes a non-item quote line through IUIObject<IPurchaseQuoteFinancialLine> and as an
 * IUIDateLine. The explicit BusinessObject casts the stored line back to that type, and
 * InjectBusinessObject passes a new line to the base's method.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A service, professional or miscellaneous line: a description and an amount.</summary>
    public class UIPurchaseQuoteLine : UIPurchaseQuoteFinancialLine, IUIDateLine, IUIObject<IPurchaseQuoteFinancialLine>
    {
        public UIPurchaseQuoteLine(IPurchaseQuoteFinancialLine line) : base(line)
        {
        }

        IPurchaseQuoteFinancialLine IUIObject<IPurchaseQuoteFinancialLine>.BusinessObject => (IPurchaseQuoteFinancialLine)BusinessObject;

        void IUIObject<IPurchaseQuoteFinancialLine>.InjectBusinessObject(IPurchaseQuoteFinancialLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
