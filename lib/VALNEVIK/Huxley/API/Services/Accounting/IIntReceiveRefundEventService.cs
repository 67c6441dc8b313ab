/*
 * Gives received refunds the event contract and the generic refund service, with deletion and
 * validation. It adds the next event id and a blank purchase-refund line.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntReceiveRefundEventService : IEventService<IReceiveRefundEvent>, IReceiveRefundEventService, IDeletingService, IValidator
    {
        string GetNextEventId();
        IReceiveRefundForPurchaseEventLine GetNewEventLine();
    }
}
