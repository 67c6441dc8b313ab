namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Published when a purchase from a supplier is entered or changed.</summary>
    public interface IEnterPurchasesPublishEvent
    {
        int CardId { get; }
    }
}
