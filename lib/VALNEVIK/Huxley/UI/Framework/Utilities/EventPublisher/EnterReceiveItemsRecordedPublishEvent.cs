namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Published when items of an order are received, for the supplier's other screens to refresh.</summary>
    public class EnterReceiveItemsRecordedPublishEvent : IEnterPurchasesPublishEvent
    {
        public EnterReceiveItemsRecordedPublishEvent(int purchaseOrderId, int cardId)
        {
            PurchaseOrderId = purchaseOrderId;
            CardId = cardId;
        }

        public int PurchaseOrderId { get; }

        public int CardId { get; }
    }
}
