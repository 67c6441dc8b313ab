namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntSaleOrderService : ISaleOrderService
    {
    }
}
