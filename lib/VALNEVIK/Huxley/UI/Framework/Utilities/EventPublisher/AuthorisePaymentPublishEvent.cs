namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Published when a superannuation payment has been sent for authorisation, so lists of payments reload.</summary>
    public class AuthorisePaymentPublishEvent
    {
    }
}
