using VALNEVIK.Huxley.UI.Model.Facades.Currency;
using VALNEVIK.Huxley.UI.Model.Interfaces;

namespace VALNEVIK.Huxley.UI.Model.Facades.Base
{
    public class UIAmount : IUIAmount
    {
        public UIAmount(decimal value)
        {
            Value = value;
        }

        public decimal Value { get; }

        /// <summary>The currency of an amount in another currency than the file's; null for the file's own.</summary>
        public UICurrency ForeignCurrency { get; set; }
    }
}
