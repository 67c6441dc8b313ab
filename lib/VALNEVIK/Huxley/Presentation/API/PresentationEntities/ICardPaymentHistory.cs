namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>How a card has paid: the days it takes on average.</summary>
    public interface ICardPaymentHistory
    {
        int AverageDaysToPay { get; }
    }
}
