/*
 * Wraps a card summary as a tickable row: the identity, type, name and postcode read through to
 * the summary, while the tick lives only on this facade.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A card row of the mailing labels list, ticked to have labels printed.</summary>
    public class UICreateMailingLabelSummary : UIObject<ICardSummary>
    {
        private bool _checked;

        public UICreateMailingLabelSummary()
        {
        }

        public UICreateMailingLabelSummary(ICardSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public CardType Type => BusinessObject.Type;

        public string CardID => BusinessObject.CardID;

        public string CardName => BusinessObject.CardName;

        public string PostalCode => BusinessObject.PostalCode;

        public bool Checked
        {
            get { return _checked; }
            // The tick is kept here, not in the summary, so a rebuilt row starts unticked; the
            // change notice keeps a bound check box in step.
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }
    }
}
