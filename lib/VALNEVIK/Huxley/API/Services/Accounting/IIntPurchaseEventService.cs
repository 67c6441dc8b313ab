namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPurchaseEventService : IPurchaseEventService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
    }
}
