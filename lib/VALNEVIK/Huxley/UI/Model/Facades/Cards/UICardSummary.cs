/*
 * Read-only facade over a card summary row, plus an attachment flag that is held only on the
 * facade.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    public class UICardSummary : UIObject<ICardSummary>
    {
        public UICardSummary()
        {
        }

        public UICardSummary(ICardSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public CardType Type => BusinessObject.Type;

        public string CardName => BusinessObject.CardName;

        public string CardID => BusinessObject.CardID;

        public bool IsCreditOnHold => BusinessObject.IsCreditOnHold;

        public bool IsInactive => BusinessObject.IsInactive;

        /// <summary>
        /// The flag is not stored on the entity. It starts false for every new facade and is lost
        /// when the facade is rebuilt.
        /// </summary>
        private bool _hasAttachment;

        /// <summary>Whether documents are attached to the card.</summary>
        public bool HasAttachment
        {
            get { return _hasAttachment; }
            // A notice is raised on every assignment, including one of the same value.
            set { _hasAttachment = value; OnPropertyChanged(nameof(HasAttachment), true); }
        }
    }
}
