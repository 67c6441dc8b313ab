namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IIntSaleQuoteService : ISaleQuoteService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
