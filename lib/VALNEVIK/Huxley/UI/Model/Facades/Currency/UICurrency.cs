/*
 * Wraps a currency entity: the code, the active flag and the manual exchange rate pass straight
 * through to the entity and report each change.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    public class UICurrency : UIEntity<ICurrency>
    {
        public UICurrency()
        {
        }

        public UICurrency(ICurrency currency) : base(currency)
        {
        }

        public string Code
        {
            get { return BusinessObject.Code; }
            set
            {
                BusinessObject.Code = value;
                OnPropertyChanged(nameof(Code));
            }
        }

        public bool IsActive
        {
            get { return BusinessObject.IsActive; }
            set
            {
                BusinessObject.IsActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        /// <summary>
        /// Another name for ManualExchangeRate. Both read and write the same value, and a set
        /// reports the change under ManualExchangeRate's name only.
        /// </summary>
        public decimal ExchangeRate
        {
            get { return ManualExchangeRate; }
            set { ManualExchangeRate = value; }
        }

        /// <summary>Units of this currency to one unit of the local currency.</summary>
        public decimal ManualExchangeRate
        {
            get { return BusinessObject.ManualExchangeRate; }
            set
            {
                BusinessObject.ManualExchangeRate = value;
                OnPropertyChanged(nameof(ManualExchangeRate));
            }
        }
    }
}
