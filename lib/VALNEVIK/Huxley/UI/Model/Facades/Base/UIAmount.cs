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
    }
}
