namespace VALNEVIK.Huxley.Collaboration.Interfaces
{
    /// <summary>Whether an online company file can be opened by the signed-in user.</summary>
    public enum CompanyFileAvailability
    {
        Present,
        Missing,
        Unavailable,
        ServiceMissing
    }
}
