namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPayBillEventService : IPayBillEventService
    {
    }
}
