/*
 * Gives paid refund events, from the Events namespace, the generic fetch, insert and update
 * contract and nothing more.
 */
using VALNEVIK.Huxley.API.Entities.Events;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IPayRefundEventService : IBusinessObjectService<IPayRefundEvent>
    {
    }
}
