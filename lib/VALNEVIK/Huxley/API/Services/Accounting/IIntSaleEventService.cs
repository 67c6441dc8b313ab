namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntSaleEventService : ISaleEventService
    {
    }
}
