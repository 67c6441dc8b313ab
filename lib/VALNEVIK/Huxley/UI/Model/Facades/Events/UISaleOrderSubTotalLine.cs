/*
 * Wraps an order subtotal line and gives its business object typed as the subtotal interface. The
 * explicit IUIObject members forward to that property and to the base injection, so both routes
 * reach one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A subtotal of the lines above it, back to the previous subtotal.</summary>
    public class UISaleOrderSubTotalLine : UISaleOrderLineBase, IUIObject<ISaleOrderSubTotalLine>
    {
        public UISaleOrderSubTotalLine(ISaleOrderSubTotalLine line) : base(line)
        {
        }

        /// <summary>
        /// The cast relies on the base holding an order subtotal line.
        /// </summary>
        public new ISaleOrderSubTotalLine BusinessObject => (ISaleOrderSubTotalLine)base.BusinessObject;

        ISaleOrderSubTotalLine IUIObject<ISaleOrderSubTotalLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleOrderSubTotalLine>.InjectBusinessObject(ISaleOrderSubTotalLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
