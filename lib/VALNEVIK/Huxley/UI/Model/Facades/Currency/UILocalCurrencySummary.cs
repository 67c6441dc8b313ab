using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    /// <summary>The company's local currency as a row: its code and name.</summary>
    public class UILocalCurrencySummary : UIObject<ICurrencyFormat>
    {
        public UILocalCurrencySummary()
        {
        }

        public UILocalCurrencySummary(ICurrencyFormat format) : base(format)
        {
        }

        public string Code => BusinessObject.CurrencyCode;
        public string Name => BusinessObject.CurrencyName;
    }
}
