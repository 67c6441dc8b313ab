/*
 * Serves as the common base for every invoice line wrapper and adds nothing to the sales entry
 * line.
 */
using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UISaleEventLineBase : UIEnterSalesLine
    {
        public UISaleEventLineBase(ISaleLineBase line) : base(line)
        {
        }
    }
}
