/*
 * Read-only wrapper over a currency format giving its code and name; its only constructor takes
 * the format.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Currency
{
    public class UICurrencyFormat : UIObject<ICurrencyFormat>
    {
        public UICurrencyFormat(ICurrencyFormat format) : base(format)
        {
        }

        public string CurrencyCode => BusinessObject.CurrencyCode;
        public string CurrencyName => BusinessObject.CurrencyName;
    }
}
