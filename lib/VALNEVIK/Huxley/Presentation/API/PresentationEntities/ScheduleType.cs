namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    public enum ScheduleType
    {
        PeriodicSchedule,
        SubPeriodicSchedule
    }
}
