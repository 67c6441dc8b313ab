/*
 * Editable filter for choosing the cards personalised letters go to: every setter writes into the
 * wrapped filter and raises a change notice named after the property. The chosen card and the
 * three custom list values are stored only as ids. Their getters resolve each id through the
 * context on every read and return null when the id is empty, there is no context or the lookup
 * fails.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.CustomLists;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>The choices of which cards personalised letters are for; any change reloads the list of cards.</summary>
    public class UICreatePersonalisedLettersFilter : UIObject<IPersonalisedLettersFilter>
    {
        /// <summary>
        /// Starts from a fresh filter, so BusinessObject is never null on a screen built with no
        /// arguments.
        /// </summary>
        public UICreatePersonalisedLettersFilter() : base(new PersonalisedLettersFilter())
        {
        }

        public UICreatePersonalisedLettersFilter(IPersonalisedLettersFilter filter) : base(filter)
        {
        }

        public CardSearchType CardType
        {
            get { return BusinessObject.CardType; }
            set { BusinessObject.CardType = value; OnPropertyChanged(nameof(CardType)); }
        }

        /// <summary>Whether the letters are for one chosen card only.</summary>
        public bool IsSelectedCard
        {
            get { return BusinessObject.IsSelectedCard; }
            set { BusinessObject.IsSelectedCard = value; OnPropertyChanged(nameof(IsSelectedCard)); }
        }

        /// <summary>
        /// Read-only view of the id that Card stores; it changes only through the Card setter.
        /// </summary>
        public int? CardId => BusinessObject.CardId;

        /// <summary>The one chosen card; none when the letters are not for one card.</summary>
        public UICardLookup Card
        {
            get
            {
                ICardLookup card;
                // Resolved among card lookups, not full cards, from the stored id on each read.
                return BusinessObject.CardId.HasValue && Context != null && Context.TryGetLookupObject(BusinessObject.CardId.Value, out card) ? BuildUIObject<ICardLookup, UICardLookup>(card) : null;
            }
            // Only the id is kept: setting null clears CardId, and the getter later returns
            // whatever the context holds under that id.
            set { BusinessObject.CardId = value?.Id; OnPropertyChanged(nameof(Card)); }
        }

        public string Postcode
        {
            get { return BusinessObject.Postcode; }
            set { BusinessObject.Postcode = value; OnPropertyChanged(nameof(Postcode)); }
        }

        public DateTime? LastContactBefore
        {
            get { return BusinessObject.LastContactBefore; }
            set { BusinessObject.LastContactBefore = value; OnPropertyChanged(nameof(LastContactBefore)); }
        }

        public DateTime? RecontactOnOrBefore
        {
            get { return BusinessObject.RecontactOnOrBefore; }
            set { BusinessObject.RecontactOnOrBefore = value; OnPropertyChanged(nameof(RecontactOnOrBefore)); }
        }

        /// <summary>The identifier letters a card must have.</summary>
        public string Identifiers
        {
            get { return BusinessObject.Identifiers; }
            set { BusinessObject.Identifiers = value; OnPropertyChanged(nameof(Identifiers)); }
        }

        /// <summary>
        /// Shared by the three custom list slots; values come from the context's reference objects,
        /// so a value missing there reads as null even though its id is still stored.
        /// </summary>
        private UICustomListValue CustomListValue(int? id)
        {
            ICustomListValue value;
            return id.HasValue && Context != null && Context.TryGetReferenceObject(id.Value, out value) ? BuildUIObject<ICustomListValue, UICustomListValue>(value) : null;
        }

        public UICustomListValue CustomList1Value
        {
            get { return CustomListValue(BusinessObject.CustomList1ValueId); }
            // Each slot stores the id alone; setting null clears it.
            set { BusinessObject.CustomList1ValueId = value?.Id; OnPropertyChanged(nameof(CustomList1Value)); }
        }

        public UICustomListValue CustomList2Value
        {
            get { return CustomListValue(BusinessObject.CustomList2ValueId); }
            set { BusinessObject.CustomList2ValueId = value?.Id; OnPropertyChanged(nameof(CustomList2Value)); }
        }

        public UICustomListValue CustomList3Value
        {
            get { return CustomListValue(BusinessObject.CustomList3ValueId); }
            set { BusinessObject.CustomList3ValueId = value?.Id; OnPropertyChanged(nameof(CustomList3Value)); }
        }
    }
}
