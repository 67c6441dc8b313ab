/*
 * Wraps a quote time billing line and types its business object as the time billing interface, on
 * top of the inherited financial wrapper. The explicit IUIObject members forward to that typed
 * property and to the base injection, so both views share one underlying line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A time billing line: units of an activity (or an item) at a rate.</summary>
    public class UISaleQuoteTimeBillingLine : UISaleQuoteFinancialLine, IUITimeBillingLine, IUIObject<ISaleQuoteTimeBillingLine>
    {
        public UISaleQuoteTimeBillingLine(ISaleQuoteTimeBillingLine line) : base(line)
        {
        }

        public new ISaleQuoteTimeBillingLine BusinessObject => (ISaleQuoteTimeBillingLine)base.BusinessObject;

        ISaleQuoteTimeBillingLine IUIObject<ISaleQuoteTimeBillingLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleQuoteTimeBillingLine>.InjectBusinessObject(ISaleQuoteTimeBillingLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
