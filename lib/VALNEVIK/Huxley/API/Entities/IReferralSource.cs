using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Where a customer heard of the business.</summary>
    public interface IReferralSource : IAggregateRoot
    {
        string Description { get; set; }
    }
}
