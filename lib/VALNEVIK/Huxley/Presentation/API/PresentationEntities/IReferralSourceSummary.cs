/*
 * Read-only referral source row: an ID and its description.
 */
namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IReferralSourceSummary
    {
        int Id { get; }
        string Description { get; }
    }
}
