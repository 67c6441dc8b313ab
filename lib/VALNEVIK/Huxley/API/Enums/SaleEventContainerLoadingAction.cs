namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How a new invoice is started: blank, from a recurring schedule, or from an order or a quote it converts.</summary>
    public enum SaleEventContainerLoadingAction
    {
        NewEvent,
        NewFromScheduler,
        OrderConvertedToEvent,
        QuoteConvertedToEvent
    }
}
