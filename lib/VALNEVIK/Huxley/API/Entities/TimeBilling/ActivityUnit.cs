namespace VALNEVIK.Huxley.API.Entities.TimeBilling
{
    /// <summary>How an activity is measured: in hours (duration) or in other units (quantity).</summary>
    public enum ActivityUnit
    {
        Duration,
        Quantity,
        Hour = Duration,
        NonHour = Quantity,
        Hours = Duration,
        Hourly = Duration
    }
}
