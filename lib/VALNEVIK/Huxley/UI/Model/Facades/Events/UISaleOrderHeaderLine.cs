/*
 * Wraps an order header line and gives its business object typed as the header interface. The
 * explicit IUIObject members forward to that property and to the base injection, so both routes
 * reach one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A heading among the lines.</summary>
    public class UISaleOrderHeaderLine : UISaleOrderLineBase, IUIObject<ISaleOrderHeaderLine>
    {
        public UISaleOrderHeaderLine(ISaleOrderHeaderLine line) : base(line)
        {
        }

        /// <summary>
        /// The cast relies on the base holding an order header line.
        /// </summary>
        public new ISaleOrderHeaderLine BusinessObject => (ISaleOrderHeaderLine)base.BusinessObject;

        ISaleOrderHeaderLine IUIObject<ISaleOrderHeaderLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleOrderHeaderLine>.InjectBusinessObject(ISaleOrderHeaderLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
