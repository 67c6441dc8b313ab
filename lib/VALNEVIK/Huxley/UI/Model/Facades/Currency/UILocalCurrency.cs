using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    /// <summary>The company's local currency, kept in its settings.</summary>
    public class UILocalCurrency : IUICurrencyWithFormat
    {
        public UILocalCurrency(UICurrencyFormat format)
        {
            Format = format;
        }

        public UICurrencyFormat Format { get; }
    }
}
