/*
 * Totals what one customer owes, giving the full amount and the part that is overdue.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsAgedReceivableByCustomerSummary : IBusinessInsightsAgedReceivableByCustomerSummary
    {
        public int CustomerDataRecordId { get; set; }
        public string CustomerName { get; set; }
        public decimal Amount { get; set; }
        public decimal Overdue { get; set; }
    }
}
