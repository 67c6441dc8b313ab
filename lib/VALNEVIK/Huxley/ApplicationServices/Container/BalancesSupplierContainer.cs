/*
 * Holds purchase register summaries, supplier card lookups and a linked account balance; the
 * sequences start null and the balance starts at zero.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BalancesSupplierContainer : IBalancesSupplierContainer
    {
        public IEnumerable<IPurchaseRegisterSummary> PurchaseRegisterSummary { get; set; }
        public IEnumerable<ICardLookup> SupplierLookups { get; set; }
        public decimal LinkedAccountBalance { get; set; }
    }
}
