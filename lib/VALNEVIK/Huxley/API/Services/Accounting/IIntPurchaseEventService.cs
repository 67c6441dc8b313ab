using VALNEVIK.Huxley.API.Entities.Lines;
namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntPurchaseEventService : IPurchaseEventService, VALNEVIK.Huxley.API.Services.Core.IDeletingService
    {
        /// <summary>The next purchase number.</summary>
        string GetNextEventId();
        string GetNextMiscEventId();
        IPurchaseEventItemLine GetNewItemLine();
        IPurchaseEventHeaderLine GetNewHeaderLine();
        IPurchaseEventSubTotalLine GetNewSubTotalLine();
        IPurchaseEventFreightLine GetNewFreightLine();
        IPurchaseEventMiscellaneousLine GetNewMiscellaneousLine();
        IPurchaseEventProfessionalLine GetNewProfessionalLine();
        /// <summary>Marks the bill's line as charged on to the customer of its job, or, when it is, as not.</summary>
        void ReimburseExpenses(int purchaseEventId, int lineId);
    }
}
