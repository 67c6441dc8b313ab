using VALNEVIK.Huxley.API.Services.OrderQuote;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPurchaseOrderService : IPurchaseOrderService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
        bool IsPurchaseOrderItemLayout(int id);
    }
}
