/*
 * Gives the balance of one account, with its description and subtype, for the cash position view.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsCashPositionSummary : IBusinessInsightsCashPositionSummary
    {
        public int AccountId { get; set; }
        public string AccountDescription { get; set; }
        public SubAccountType SubType { get; set; }
        public decimal Balance { get; set; }
    }
}
