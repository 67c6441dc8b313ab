namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPurchaseEventService : IPurchaseEventService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
        /// <summary>Marks the bill's line as charged on to the customer of its job, or, when it is, as not.</summary>
        void ReimburseExpenses(int purchaseEventId, int lineId);
    }
}
