using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    /// <summary>
    /// A transaction's currency and the rate it uses, with the transaction's amounts; the rate is
    /// the units of the currency to one unit of the local currency.
    /// </summary>
    public class UITransactionExchangeRate : UIObject<IUITransactionExchangeRate>, IUITransactionExchangeRate
    {
        private readonly List<decimal> _amounts;
        private decimal _currencyExchangeRate;

        public UITransactionExchangeRate(IUIContext context, int currencyId, decimal rate, IEnumerable<decimal> amounts)
        {
            BusinessObject = this;
            SetContext(context);
            var lookup = context.CreateService<IPresentationLookupService>(false).GetCurrencyLookupById(currencyId);
            if (lookup != null)
            {
                CurrencyLookup = new UICurrencyLookup(lookup);
                CurrencyLookup.SetContext(context);
            }
            _currencyExchangeRate = rate;
            _amounts = (amounts ?? Enumerable.Empty<decimal>()).ToList();
        }

        public UICurrencyLookup CurrencyLookup { get; }

        public decimal CurrencyExchangeRate
        {
            get { return _currencyExchangeRate; }
            set
            {
                _currencyExchangeRate = value;
                OnPropertyChanged(nameof(CurrencyExchangeRate));
                OnPropertyChanged(nameof(LocalTotal), true);
            }
        }

        /// <summary>The transaction's amounts together in the local currency at this rate.</summary>
        public decimal LocalTotal => _currencyExchangeRate == 0 ? 0 : decimal.Round(_amounts.Sum() / _currencyExchangeRate, 2);
    }
}
