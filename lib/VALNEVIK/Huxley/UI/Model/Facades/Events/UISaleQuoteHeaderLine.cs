/*
 * Wraps a quote header line and gives its business object typed as the header interface. The
 * explicit IUIObject members forward to that property and to the base injection, so both routes
 * reach one line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A heading among the lines.</summary>
    public class UISaleQuoteHeaderLine : UISaleQuoteLineBase, IUIObject<ISaleQuoteHeaderLine>
    {
        public UISaleQuoteHeaderLine(ISaleQuoteHeaderLine line) : base(line)
        {
        }

        /// <summary>
        /// The cast relies on the base holding a quote header line.
        /// </summary>
        public new ISaleQuoteHeaderLine BusinessObject => (ISaleQuoteHeaderLine)base.BusinessObject;

        ISaleQuoteHeaderLine IUIObject<ISaleQuoteHeaderLine>.BusinessObject => BusinessObject;

        void IUIObject<ISaleQuoteHeaderLine>.InjectBusinessObject(ISaleQuoteHeaderLine line)
        {
            InjectBusinessObject(line);
        }
    }
}
