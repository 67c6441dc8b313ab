/*
 * Links an event, by its id, to the schedule that created it, with the template's action type and
 * an Alert number.
 */
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.Data
{
    public class EventCreatedFromTemplate : IEventCreatedFromTemplate
    {
        public int ScheduleId { get; set; }
        public int EventId { get; set; }
        public ActionTemplateType ActionType { get; set; }
        public int Alert { get; set; }
    }
}
