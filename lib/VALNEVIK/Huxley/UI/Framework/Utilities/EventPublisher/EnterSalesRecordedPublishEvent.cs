namespace VALNEVIK.Huxley.UI.Framework.Utilities.EventPublisher
{
    /// <summary>Told to those who listen when a sale is recorded on the sales screen: the sale and its customer.</summary>
    public class EnterSalesRecordedPublishEvent : IEnterSalesPublishEvent
    {
        public EnterSalesRecordedPublishEvent(int saleId, int cardId)
        {
            SaleId = saleId;
            CardId = cardId;
        }

        public int SaleId { get; }

        public int CardId { get; }
    }
}
