namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>How the user hears of a recurring transaction recorded or due.</summary>
    public enum RecurringScheduleAlertOptions
    {
        UseTheDefaultShareMessage
    }
}
