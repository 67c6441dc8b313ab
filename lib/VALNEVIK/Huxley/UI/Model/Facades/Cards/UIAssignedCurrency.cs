using VALNEVIK.Huxley.UI.Model.Facades.Currency;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The currency a card is dealt with in, once it has been loaded for it.</summary>
    public class UIAssignedCurrency
    {
        public UICurrency Currency { get; private set; }

        public void InjectUICurrency(UICurrency currency)
        {
            Currency = currency;
        }
    }
}
