/*
 * Wraps an invoice subtotal line and gives its business object typed as the subtotal interface.
 * The explicit IUIObject members forward to that property and to the base injection, so both
 * routes reach one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A subtotal of the lines above it, back to the previous subtotal.</summary>
    public class UISaleEventSubTotalLine : UISaleEventLineBase, IUIObject<ISaleEventSubTotalLine>
    {
        public UISaleEventSubTotalLine(ISaleEventSubTotalLine line) : base(line)
        {
        }

        /// <summary>
        /// The cast relies on the base holding a subtotal line.
        /// </summary>
        public new ISaleEventSubTotalLine BusinessObject => (ISaleEventSubTotalLine)base.BusinessObject;

        ISaleEventSubTotalLine IUIObject<ISaleEventSubTotalLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleEventSubTotalLine>.InjectBusinessObject(ISaleEventSubTotalLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
