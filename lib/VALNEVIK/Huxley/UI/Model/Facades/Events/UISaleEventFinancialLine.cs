using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A line of the sale that posts an amount to an income account.</summary>
    public class UISaleEventFinancialLine : UISaleEventLineBase, IUIFinancialLine, IUIFinancialLineAccount
    {
        public UISaleEventFinancialLine(ISaleLineBase line) : base(line)
        {
        }
    }
}
