/*
 * Totals what is owed to one supplier, giving the full amount and the part that is overdue.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class BusinessInsightsAgedPayableBySupplierSummary : IBusinessInsightsAgedPayableBySupplierSummary
    {
        public int SupplierDataRecordId { get; set; }
        public string SupplierName { get; set; }
        public decimal Amount { get; set; }
        public decimal Overdue { get; set; }
    }
}
