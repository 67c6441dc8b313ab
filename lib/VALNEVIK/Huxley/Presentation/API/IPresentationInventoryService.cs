using System.Collections.Generic;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationInventoryService : IServiceBase
    {
        bool HasSaleTransactionsByItem(int itemId);
        bool HasPurchaseTransactionsByItem(int itemId);
        bool HasInventoryTransactionsByItem(int itemId);
        IEnumerable<IItemCopyFromSummary> GetItemToCopyFromList(int itemId);
    }
}
