namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Published when a purchase is recorded, for the supplier's other screens to refresh.</summary>
    public class EnterPurchasesRecordedPublishEvent : IEnterPurchasesPublishEvent
    {
        public EnterPurchasesRecordedPublishEvent(int purchaseId, int cardId)
        {
            PurchaseId = purchaseId;
            CardId = cardId;
        }

        public int PurchaseId { get; }

        public int CardId { get; }
    }
}
