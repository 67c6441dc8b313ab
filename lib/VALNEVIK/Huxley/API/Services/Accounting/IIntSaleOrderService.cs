namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntSaleOrderService : ISaleOrderService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
