/*
 * A bank or credit card account for business insights, with its id, name, subtype and balance.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsBankAccountCreditCardSummary : IBusinessInsightsBankAccountCreditCardSummary
    {
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public SubAccountType SubType { get; set; }
        public decimal Balance { get; set; }
    }
}
