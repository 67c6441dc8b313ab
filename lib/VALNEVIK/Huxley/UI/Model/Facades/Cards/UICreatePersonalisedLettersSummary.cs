/*
 * Wraps a card summary made for personalised letters as a tickable row; besides the card fields it
 * carries the last contacted date, which is null when the summary holds none.
 */
using System;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Cards
{
    /// <summary>A card row of the personalised letters list, ticked to be written to.</summary>
    public class UICreatePersonalisedLettersSummary : UIObject<IPersonalisedLettersCardSummary>
    {
        private bool _checked;

        public UICreatePersonalisedLettersSummary()
        {
        }

        public UICreatePersonalisedLettersSummary(IPersonalisedLettersCardSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;

        public CardType Type => BusinessObject.Type;

        public string CardIdentifier => BusinessObject.CardIdentifier;

        public string CardName => BusinessObject.CardName;

        public string PostalCode => BusinessObject.PostalCode;

        public DateTime? LastContactedDate => BusinessObject.LastContactedDate;

        public bool Checked
        {
            get { return _checked; }
            // The tick lives on this facade only and starts false; the change notice keeps a bound
            // check box in step.
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }
    }
}
