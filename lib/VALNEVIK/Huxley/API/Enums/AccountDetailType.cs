namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>The tab of the account detail screen to open on.</summary>
    public enum AccountDetailType
    {
        Profile,
        Details,
        History
    }
}
