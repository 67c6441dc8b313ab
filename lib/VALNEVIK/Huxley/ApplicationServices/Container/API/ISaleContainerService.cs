using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Whether an invoice being entered sells more of its items than are in stock.</summary>
    public interface ISaleContainerService : IServiceBase
    {
        /// <summary>Whether any inventoried item would go below nothing on hand; the list says by how much.</summary>
        bool IsNegativeInventory(int saleId, bool isNew, List<SaleEventItemLineObject> itemLines, out IEnumerable<IBackOrderListSummary> backOrderList);
        /// <summary>The items short, each to be back-ordered, built or bought.</summary>
        IEnumerable<IBackOrderListSummary> GetBuildBuyOrBackOrderList(int saleId, bool isNew, List<SaleEventItemLineObject> itemLines);
    }
}
