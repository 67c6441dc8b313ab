/*
 * Wraps an order item line and types its business object as the item line interface, on top of the
 * financial line behaviour it inherits. The explicit IUIObject members forward to that typed
 * property and to the base injection, so either route reaches the same line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>An item line: units of an item at its price, less a discount.</summary>
    public class UISaleOrderItemLine : UISaleOrderFinancialLine, IUIItemLine, IUIObject<ISaleOrderItemLine>
    {
        public UISaleOrderItemLine(ISaleOrderItemLine line) : base(line)
        {
        }

        public new ISaleOrderItemLine BusinessObject => (ISaleOrderItemLine)base.BusinessObject;

        ISaleOrderItemLine IUIObject<ISaleOrderItemLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleOrderItemLine>.InjectBusinessObject(ISaleOrderItemLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
