/*
 * Wraps an invoice header line and gives its business object typed as the header interface. The
 * explicit IUIObject members forward to that property and to the base injection, so both routes
 * reach one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A heading among the lines.</summary>
    public class UISaleEventHeaderLine : UISaleEventLineBase, IUIObject<ISaleEventHeaderLine>
    {
        public UISaleEventHeaderLine(ISaleEventHeaderLine line) : base(line)
        {
        }

        /// <summary>
        /// The cast relies on the base holding a header line.
        /// </summary>
        public new ISaleEventHeaderLine BusinessObject => (ISaleEventHeaderLine)base.BusinessObject;

        ISaleEventHeaderLine IUIObject<ISaleEventHeaderLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleEventHeaderLine>.InjectBusinessObject(ISaleEventHeaderLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
