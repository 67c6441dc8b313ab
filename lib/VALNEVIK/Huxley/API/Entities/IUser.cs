using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A user of the company file.</summary>
    public interface IUser : IAggregateRoot
    {
        VALNEVIK.Huxley.API.Enums.HasEntitlement HasEntitlement(VALNEVIK.Huxley.API.Enums.SystemEntitlementId entitlement);
    }
}
