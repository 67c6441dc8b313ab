namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>A transaction recorded from a recurring schedule.</summary>
    public interface IEventCreatedFromTemplate
    {
        int ScheduleId { get; }
        int EventId { get; }
        ActionTemplateType ActionType { get; }
    }
}
