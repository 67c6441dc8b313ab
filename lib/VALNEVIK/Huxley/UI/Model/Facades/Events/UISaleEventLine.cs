/*
 * Wraps an invoice service-style line and types its business object as the financial line
 * interface, on top of the inherited financial wrapper. The explicit IUIObject members forward to
 * that typed property and to the base injection, so both views share one underlying line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A service, professional or miscellaneous line: a description and an amount.</summary>
    public class UISaleEventLine : UISaleEventFinancialLine, IUIDateLine, IUIObject<ISaleEventFinancialLine>
    {
        public UISaleEventLine(ISaleEventFinancialLine line) : base(line)
        {
        }

        public new ISaleEventFinancialLine BusinessObject => (ISaleEventFinancialLine)base.BusinessObject;

        ISaleEventFinancialLine IUIObject<ISaleEventFinancialLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleEventFinancialLine>.InjectBusinessObject(ISaleEventFinancialLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
