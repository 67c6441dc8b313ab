/*
 * Read-only activity row: identity, an ActivityUnit unit type from the time billing entities, a
 * decimal rate and an inactive flag.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public interface IActivitySummary
    {
        int Id { get; }
        string Identifier { get; }
        string Name { get; }
        ActivityUnit UnitType { get; }
        decimal Rate { get; }
        bool IsInactive { get; }
    }
}
