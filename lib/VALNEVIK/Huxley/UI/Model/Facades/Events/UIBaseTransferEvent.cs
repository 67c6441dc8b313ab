using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;

namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>A payment that moves money between an account and a card, seen without its kind: the card it is with.</summary>
    public abstract class UIBaseTransferEvent : UIEntity<IReceivePaymentEvent>
    {
        protected UIBaseTransferEvent()
        {
        }

        protected UIBaseTransferEvent(IReceivePaymentEvent businessObject) : base(businessObject)
        {
        }

        public abstract UICard CardEntity { get; }
    }
}
