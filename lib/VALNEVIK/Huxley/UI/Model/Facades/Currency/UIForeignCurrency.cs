using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    /// <summary>A currency other than the local one, kept as a currency record.</summary>
    public class UIForeignCurrency : UICurrency, IUICurrencyWithFormat
    {
        public UIForeignCurrency()
        {
        }

        public UIForeignCurrency(ICurrency currency) : base(currency)
        {
        }
    }
}
