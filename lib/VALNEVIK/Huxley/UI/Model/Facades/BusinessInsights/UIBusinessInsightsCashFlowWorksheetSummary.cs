/*
 * Wraps one cash flow worksheet row. Due date, description, card name and money in and out are
 * read from the summary, while Amount and CashAvailable write through to it and notify bindings.
 * The class also implements the summary interface itself, so it can be passed anywhere that
 * interface is expected.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.BusinessInsights
{
    public class UIBusinessInsightsCashFlowWorksheetSummary : UIObject<IBusinessInsightsCashFlowWorksheetSummary>, IBusinessInsightsCashFlowWorksheetSummary
    {
        public UIBusinessInsightsCashFlowWorksheetSummary()
        {
        }

        public UIBusinessInsightsCashFlowWorksheetSummary(IBusinessInsightsCashFlowWorksheetSummary summary) : base(summary)
        {
        }

        public DateTime DueDate => BusinessObject.DueDate;

        public string Description => BusinessObject.Description;

        public string CardName => BusinessObject.CardName;

        public decimal? MoneyIn => BusinessObject.MoneyIn;

        public decimal? MoneyOut => BusinessObject.MoneyOut;

        /// <summary>
        /// Null is a valid value and is written through unchanged.
        /// </summary>
        public decimal? Amount
        {
            get { return BusinessObject.Amount; }
            set { BusinessObject.Amount = value; OnPropertyChanged(nameof(Amount)); }
        }

        public decimal? CashAvailable
        {
            get { return BusinessObject.CashAvailable; }
            set { BusinessObject.CashAvailable = value; OnPropertyChanged(nameof(CashAvailable)); }
        }
    }
}
