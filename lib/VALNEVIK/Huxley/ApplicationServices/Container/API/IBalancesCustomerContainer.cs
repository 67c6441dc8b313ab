using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What the customers owe: their open invoices, returns and orders, and the balance of the receivables account.</summary>
    public interface IBalancesCustomerContainer : IObjectContainer
    {
        IEnumerable<ISaleRegisterSummary> OpenInvoices { get; }
        IEnumerable<ISaleRegisterSummary> Returns { get; }
        IEnumerable<ISaleRegisterSummary> Orders { get; }
        decimal LinkedAccountBalance { get; }
    }
}
