using System.Collections.Generic;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container
{
    /// <summary>The historical sales entered for the customers, what they still owe on them, and the balance of the receivables account.</summary>
    public class BalancesCustomerAllInvoicesContainer
    {
        public IEnumerable<ISaleRegisterSummary> AllInvoices { get; set; }
        public decimal CustomerTotalBalance { get; set; }
        public decimal LinkedAccountBalance { get; set; }
    }
}
