using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.Presentation.API
{
    public interface IPresentationInventoryService : IServiceBase
    {
        bool HasSaleTransactionsByItem(int itemId);
        bool HasPurchaseTransactionsByItem(int itemId);
        bool HasInventoryTransactionsByItem(int itemId);
    }
}
