using VALNEVIK.Huxley.API.Entities.TimeBilling;

namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>An activity row for lookups; IsHourly is the unit the activity is measured in.</summary>
    public interface IActivityLookup : ILookupKey
    {
        string Identifier { get; }
        string Name { get; }
        bool IsActive { get; }
        bool Chargeable { get; }
        ActivityUnit IsHourly { get; }
    }
}
