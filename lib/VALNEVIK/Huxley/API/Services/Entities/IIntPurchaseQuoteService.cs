using VALNEVIK.Huxley.API.Services.OrderQuote;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IIntPurchaseQuoteService : IPurchaseQuoteService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
