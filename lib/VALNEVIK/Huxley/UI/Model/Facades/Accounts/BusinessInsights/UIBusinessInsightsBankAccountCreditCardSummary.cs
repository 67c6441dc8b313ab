/*
 * Presents one bank or credit card account's id, name, sub-type and balance for business insights,
 * read-only from the wrapped summary. SubType stays a SubAccountType value; no text for it is made
 * here.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts.BusinessInsights
{
    public class UIBusinessInsightsBankAccountCreditCardSummary : UIObject<IBusinessInsightsBankAccountCreditCardSummary>
    {
        public UIBusinessInsightsBankAccountCreditCardSummary()
        {
        }

        public UIBusinessInsightsBankAccountCreditCardSummary(IBusinessInsightsBankAccountCreditCardSummary summary) : base(summary)
        {
        }

        public int AccountId => BusinessObject.AccountId;

        public string AccountName => BusinessObject.AccountName;

        public SubAccountType SubType => BusinessObject.SubType;

        public decimal Balance => BusinessObject.Balance;
    }
}
