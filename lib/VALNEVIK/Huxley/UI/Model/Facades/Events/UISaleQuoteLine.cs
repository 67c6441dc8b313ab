/*
 * Wraps a quote service-style line and types its business object as the financial line interface,
 * on top of the inherited financial wrapper. The explicit IUIObject members forward to that typed
 * property and to the base injection, so both views share one underlying line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A service, professional or miscellaneous line: a description and an amount.</summary>
    public class UISaleQuoteLine : UISaleQuoteFinancialLine, IUIDateLine, IUIObject<ISaleQuoteFinancialLine>
    {
        public UISaleQuoteLine(ISaleQuoteFinancialLine line) : base(line)
        {
        }

        public new ISaleQuoteFinancialLine BusinessObject => (ISaleQuoteFinancialLine)base.BusinessObject;

        ISaleQuoteFinancialLine IUIObject<ISaleQuoteFinancialLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleQuoteFinancialLine>.InjectBusinessObject(ISaleQuoteFinancialLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
