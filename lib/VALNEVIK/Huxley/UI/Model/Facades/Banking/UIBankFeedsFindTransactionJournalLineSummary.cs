/*
 * Shows one candidate journal line for a bank feed line. Its ids, date, description and amount
 * pass straight through from the wrapped summary and cannot be changed, while the tick and the
 * read-only flag live only on this facade.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    /// <summary>A line offered for a bank feed line, ticked when the user picks it.</summary>
    public class UIBankFeedsFindTransactionJournalLineSummary : UIObject<IBankFeedsFindTransactionJournalLineSummary>, IUICheckable
    {
        private bool _checked;

        public UIBankFeedsFindTransactionJournalLineSummary()
        {
        }

        public UIBankFeedsFindTransactionJournalLineSummary(IBankFeedsFindTransactionJournalLineSummary line) : base(line)
        {
        }

        /// <summary>
        /// The tick is not written to the wrapped summary, so a new facade over the same line
        /// starts unticked.
        /// </summary>
        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        /// <summary>
        /// Plain flag that raises no change when set.
        /// </summary>
        public bool ReadOnly { get; set; }

        public int JournalLineId => BusinessObject.JournalLineId;

        public int BusinessEventId => BusinessObject.BusinessEventId;

        public string EventId => BusinessObject.EventId;

        public DateTime? DateOccurred => BusinessObject.DateOccurred;

        public string Description => BusinessObject.Description;

        public decimal Amount => BusinessObject.Amount;
    }
}
