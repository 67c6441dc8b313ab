/*
 * Serves as the common base for every order line wrapper and adds nothing to the sales entry line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleOrderLineBase : UIEnterSalesLine
    {
        public UISaleOrderLineBase(ISaleLineBase line) : base(line)
        {
        }
    }
}
