namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A transaction recorded from a recurring schedule.</summary>
    public interface IEventCreatedFromTemplate
    {
        int ScheduleId { get; }
        int EventId { get; }
        ActionTemplateType ActionType { get; }
        /// <summary>How the schedule alerts its user (a RecurringScheduleAlertType value).</summary>
        int Alert { get; }
    }
}
