/*
 * Gives the balance for one account subtype, as one point on an account graph.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsAccountGraphByTypeSummary : IBusinessInsightsAccountGraphByTypeSummary
    {
        public SubAccountType Type { get; set; }
        public decimal Balance { get; set; }
    }
}
