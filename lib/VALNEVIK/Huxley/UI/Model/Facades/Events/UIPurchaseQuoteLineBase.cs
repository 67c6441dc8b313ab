/*
 * Common base for quote line wrappers. It adds nothing and passes the line straight to
 * UIEnterPurchasesLine.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPurchaseQuoteLineBase : UIEnterPurchasesLine
    {
        public UIPurchaseQuoteLineBase(IPurchaseLineBase line) : base(line)
        {
        }
    }
}
