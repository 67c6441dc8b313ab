using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Model.Context.ARLive
{
    /// <summary>The fund product list and electronic service addresses as loaded; empty until the list service answers.</summary>
    public class SuperProductsList : ISuperProductsListStore
    {
        public IEnumerable<ISuperannuationProduct> SuperannuationProducts { get; set; } = new List<ISuperannuationProduct>();
        public IEnumerable<IElectronicServiceAddress> ElectronicServiceAddresses { get; set; } = new List<IElectronicServiceAddress>();
    }
}
