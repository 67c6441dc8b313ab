namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How often a recurring transaction falls due.</summary>
    public enum ScheduleFrequency
    {
        Daily,
        Weekly,
        Fortnightly,
        Monthly,
        Quarterly,
        Annually
    }
}
