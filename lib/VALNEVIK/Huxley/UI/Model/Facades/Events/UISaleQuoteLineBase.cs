/*
 * Serves as the common base for every quote line wrapper and adds nothing to the sales entry line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleQuoteLineBase : UIEnterSalesLine
    {
        public UISaleQuoteLineBase(ISaleLineBase line) : base(line)
        {
        }
    }
}
