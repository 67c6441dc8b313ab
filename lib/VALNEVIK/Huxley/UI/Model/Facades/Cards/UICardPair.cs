/*
 * Facade over a card pair that holds the primary and secondary cards twice: as UICard facades here
 * and as entities on the pair. Each setter stores the facade, copies its entity across, then
 * raises a notice, so both sides stay in step.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardPair : UIObject<ICardPair>
    {
        private UICard _primaryCard;
        private UICard _secondaryCard;

        public UICardPair()
        {
        }

        public UICardPair(ICardPair pair) : base(pair)
        {
        }

        /// <summary>The card that is kept.</summary>
        public UICard PrimaryCard
        {
            get { return _primaryCard; }
            set
            {
                _primaryCard = value;
                // A null card clears the entity side too. The getters return only the facade
                // fields, so cards already on an injected pair entity stay hidden until they are
                // set through here.
                BusinessObject.PrimaryCard = value?.BusinessObject;
                OnPropertyChanged(nameof(PrimaryCard));
            }
        }

        /// <summary>The card that is merged into the primary one and removed.</summary>
        public UICard SecondaryCard
        {
            get { return _secondaryCard; }
            set
            {
                _secondaryCard = value;
                BusinessObject.SecondaryCard = value?.BusinessObject;
                OnPropertyChanged(nameof(SecondaryCard));
            }
        }
    }
}
