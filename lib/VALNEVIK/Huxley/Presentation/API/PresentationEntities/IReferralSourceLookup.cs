namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>A referral source row for lookups.</summary>
    public interface IReferralSourceLookup : ILookupKey
    {
        string Description { get; }
    }
}
