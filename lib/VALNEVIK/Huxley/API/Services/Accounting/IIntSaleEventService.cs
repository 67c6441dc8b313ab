namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntSaleEventService : ISaleEventService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
