using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.API.Entities.Events
{
    public interface IPayRefundEvent : IBusinessEventBase
    {
    }
}
