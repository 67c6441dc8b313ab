/*
 * A list row for an activity: identifier, name, unit type, rate and whether it is inactive.
 */
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.Data
{
    public class ActivitySummary : IActivitySummary
    {
        public int Id { get; set; }
        public string Identifier { get; set; }
        public string Name { get; set; }
        public ActivityUnit UnitType { get; set; }
        public decimal Rate { get; set; }
        public bool IsInactive { get; set; }
    }
}
