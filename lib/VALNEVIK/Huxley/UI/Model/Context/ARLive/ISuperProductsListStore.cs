using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>The published superannuation product list and electronic service addresses, as last loaded.</summary>
    public interface ISuperProductsListStore
    {
        IEnumerable<ISuperannuationProduct> SuperannuationProducts { get; }
        IEnumerable<IElectronicServiceAddress> ElectronicServiceAddresses { get; }
    }
}
