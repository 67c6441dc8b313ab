using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    public class UIPayBillEvent : UIEntity<IPayBillEvent>
    {
        public UIPayBillEvent()
        {
        }

        public UIPayBillEvent(IPayBillEvent businessObject) : base(businessObject)
        {
        }

        public bool IsReversal => BusinessObject.Amount < 0;

        public bool IsForeignPayment => BusinessObject.ForeignCurrencyId.HasValue;

        /// <summary>What a payment in another currency gains or loses against the bills it pays, in the file's currency.</summary>
        public decimal GainOrLossAmount { get; set; }
    }
}
