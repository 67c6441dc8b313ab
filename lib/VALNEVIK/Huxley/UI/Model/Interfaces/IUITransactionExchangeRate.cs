namespace VALNEVIK.Huxley.UI.Model.Interfaces
{
    /// <summary>The exchange rate a transaction in a foreign currency uses.</summary>
    public interface IUITransactionExchangeRate
    {
    }
}
