using VALNEVIK.Huxley.UI.Model.Facades.Currency;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The currency a card is dealt with in, once it has been loaded for it.</summary>
    public class UIAssignedCurrency
    {
        public UICurrency Currency { get; private set; }

        /// <summary>The currency as the lookups list it, before its full record is injected.</summary>
        public VALNEVIK.Huxley.UI.Model.Facades.Currency.UICurrencyLookup Lookup { get; private set; }

        public static implicit operator UIAssignedCurrency(VALNEVIK.Huxley.UI.Model.Facades.Currency.UICurrencyLookup lookup)
        {
            return new UIAssignedCurrency { Lookup = lookup };
        }

        public void InjectUICurrency(UICurrency currency)
        {
            Currency = currency;
        }
    }
}
