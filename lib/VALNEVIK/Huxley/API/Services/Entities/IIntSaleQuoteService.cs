namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IIntSaleQuoteService : ISaleQuoteService
    {
    }
}
