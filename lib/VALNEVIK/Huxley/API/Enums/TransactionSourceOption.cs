namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>Where a transaction came from: entered in the file, or paid through online invoice payments.</summary>
    public enum TransactionSourceOption
    {
        Entered,
        OnlinePayment
    }
}
