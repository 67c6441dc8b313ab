/*
 * Read-only view of one line of a cash position estimate, covering its month, category, card, due
 * date and money in or out. Each property reads the wrapped business object at the time of access
 * and holds no state of its own.
 */
using System;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCashPositionEstimateDetailSummary : UIObject<IBusinessInsightsCashPositionEstimateDetailSummary>
    {
        public UIBusinessInsightsCashPositionEstimateDetailSummary()
        {
        }

        public UIBusinessInsightsCashPositionEstimateDetailSummary(IBusinessInsightsCashPositionEstimateDetailSummary summary) : base(summary)
        {
        }

        public DateTime Month => BusinessObject.Month;

        public string Category => BusinessObject.Category;

        public string Description => BusinessObject.Description;

        public string CardName => BusinessObject.CardName;

        public DateTime DueDate => BusinessObject.DueDate;

        /// <summary>
        /// MoneyIn and MoneyOut are two separate values as read, and nothing here nets them against
        /// each other.
        /// </summary>
        public decimal MoneyIn => BusinessObject.MoneyIn;

        public decimal MoneyOut => BusinessObject.MoneyOut;
    }
}
