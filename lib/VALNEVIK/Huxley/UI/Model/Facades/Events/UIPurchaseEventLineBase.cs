/*
 * Common base for purchase event line wrappers. It adds nothing to UIEnterPurchasesLine and passes
 * the line straight to it.
 */
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPurchaseEventLineBase : UIEnterPurchasesLine
    {
        public UIPurchaseEventLineBase(IPurchaseLineBase line) : base(line)
        {
        }
    }
}
