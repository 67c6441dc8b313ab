namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Where the company stands with its tap to pay application.</summary>
    public enum T2pApplicationStatusType
    {
        None
    }
}
