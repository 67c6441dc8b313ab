/*
 * Groups a customer's sale register summaries into open invoices, returns and orders. It also
 * holds a linked account balance as a decimal that starts at zero.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    public class BalancesCustomerContainer : IBalancesCustomerContainer
    {
        public IEnumerable<ISaleRegisterSummary> OpenInvoices { get; set; }
        public IEnumerable<ISaleRegisterSummary> Returns { get; set; }
        public IEnumerable<ISaleRegisterSummary> Orders { get; set; }
        public decimal LinkedAccountBalance { get; set; }
    }
}
