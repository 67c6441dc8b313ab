namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Published when a sale to a customer is entered or changed.</summary>
    public interface IEnterSalesPublishEvent
    {
        int CardId { get; }
    }
}
