/*
 * Holds a historical purchase with the supplier's default tax code, an editing flag and the next
 * event id.
 */
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    public interface IHistoricalPurchaseContainer : IObjectContainer
    {
        /// <summary>
        /// Only the purchase itself can be replaced; the other members are get-only.
        /// </summary>
        IPurchaseEvent HistoricalPurchase { get; set; }
        ITaxCode DefaultSupplierTaxStatusTaxCode { get; }
        bool IsFinanciallyEditable { get; }
        string NextEventId { get; }
    }
}
