using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>What is owed to the suppliers: their open bills and orders, the suppliers, and the balance of the payables account.</summary>
    public interface IBalancesSupplierContainer : IObjectContainer
    {
        IEnumerable<IPurchaseRegisterSummary> PurchaseRegisterSummary { get; }
        IEnumerable<ICardLookup> SupplierLookups { get; }
        decimal LinkedAccountBalance { get; }
    }
}
