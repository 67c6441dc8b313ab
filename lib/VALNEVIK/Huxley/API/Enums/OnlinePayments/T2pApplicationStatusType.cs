namespace VALNEVIK.Huxley.API.Enums.OnlinePayments
{
    /// <summary>Where a company's tap-to-pay application stands; None when none was made.</summary>
    public enum T2pApplicationStatusType
    {
        None
    }
}
