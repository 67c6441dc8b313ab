/*
 * Mutable holder that pairs a historical purchase event with its default supplier tax code, a
 * financial editability flag and the next event id; references start null and the flag false.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class HistoricalPurchaseContainer : IHistoricalPurchaseContainer
    {
        public IPurchaseEvent HistoricalPurchase { get; set; }
        public ITaxCode DefaultSupplierTaxStatusTaxCode { get; set; }
        public bool IsFinanciallyEditable { get; set; }
        public string NextEventId { get; set; }
    }
}
