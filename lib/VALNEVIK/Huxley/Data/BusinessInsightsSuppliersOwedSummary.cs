/*
 * Holds a card's identifier and name with the amount owed and the overdue amount. It has the same
 * shape as the customers-owing row.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsSuppliersOwedSummary : IBusinessInsightsSuppliersOwedSummary
    {
        public int CardId { get; set; }
        public string CardName { get; set; }
        public decimal Amount { get; set; }
        public decimal Overdue { get; set; }
    }
}
