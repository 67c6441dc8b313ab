/*
 * Holds a currency code, a visibility flag and a manual exchange rate that defaults to 1.
 * ExchangeRate always returns the manual rate.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class Currency : ICurrency, ICurrencyLookup
    {
        public int Id { get; set; }
        public bool IsNew => Id == 0;
        public string Code { get; set; }
        public bool IsVisible { get; set; }
        public decimal ManualExchangeRate { get; set; } = 1;
        public decimal ExchangeRate => ManualExchangeRate;

        /// <summary>
        /// The ICurrency view calls visibility IsActive; reading or writing it reads or writes
        /// IsVisible.
        /// </summary>
        bool ICurrency.IsActive
        {
            get { return IsVisible; }
            set { IsVisible = value; }
        }
    }
}
