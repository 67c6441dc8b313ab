/*
 * Read-only view of one account's cash position: its id, description, sub-account type and
 * balance. Each value is passed straight through from the business object, and there are no
 * setters.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIBusinessInsightsCashPositionSummary : UIObject<IBusinessInsightsCashPositionSummary>
    {
        public UIBusinessInsightsCashPositionSummary()
        {
        }

        public UIBusinessInsightsCashPositionSummary(IBusinessInsightsCashPositionSummary summary) : base(summary)
        {
        }

        public int AccountId => BusinessObject.AccountId;

        public string AccountDescription => BusinessObject.AccountDescription;

        public SubAccountType SubType => BusinessObject.SubType;

        public decimal Balance => BusinessObject.Balance;
    }
}
