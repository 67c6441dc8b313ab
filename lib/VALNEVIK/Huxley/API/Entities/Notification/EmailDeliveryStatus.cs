/*
 * Outcome of sending an e-mail; None is zero, so it is the default value.
 */
namespace VALNEVIK.Huxley.API.Entities.Notification
{
    public enum EmailDeliveryStatus
    {
        None,
        Queued,
        Failed
    }
}
