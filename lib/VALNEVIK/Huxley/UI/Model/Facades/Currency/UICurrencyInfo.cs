namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    /// <summary>A currency and the exchange rate last used with it, remembered for the next entry.</summary>
    public class UICurrencyInfo
    {
        public UICurrencyInfo(int currencyId, string currencyCode, decimal exchangeRate)
        {
            CurrencyId = currencyId;
            CurrencyCode = currencyCode;
            ExchangeRate = exchangeRate;
        }

        public int CurrencyId { get; }
        public string CurrencyCode { get; }
        public decimal ExchangeRate { get; }
    }
}
