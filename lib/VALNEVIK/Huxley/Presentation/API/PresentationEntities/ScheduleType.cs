namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>
    /// A recurring schedule's kind: periodic ones are recorded automatically when due, sub-periodic
    /// ones remind the user, who may put the reminder off.
    /// </summary>
    public enum ScheduleType
    {
        Simple,
        PeriodicSchedule,
        SubPeriodicSchedule,
        Periodic = PeriodicSchedule,
        SubPeriodic = SubPeriodicSchedule
    }
}
