using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;

namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A role: a named set of entitlements given to the users in it.</summary>
    public interface IRole : IAggregateRoot
    {
        string Name { get; set; }
        SystemRoleId SystemRoleId { get; }
    }
}
