namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A currency row for lookups; Id 0 stands for no currency.</summary>
    public interface ICurrencyLookup : ILookupKey
    {
        string Code { get; }
        bool IsVisible { get; }
        decimal ManualExchangeRate { get; }
        /// <summary>The rate the currency is valued at now.</summary>
        decimal ExchangeRate { get; }
    }
}
