namespace VALNEVIK.Huxley.Utilities.ARLive.ABN
{
    /// <summary>What the online business register lookup of an ABN found.</summary>
    public enum AbnOnLineStatus
    {
        EntityFound,
        EntityNotFound,
        ErrorDuringWebScrape,
    }
}
