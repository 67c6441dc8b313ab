namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>Where a recurring transaction's number comes from.</summary>
    public enum RecurringScheduleCheckIdGeneratorSource
    {
        UseTheNextSequentialNumber,
        UseTheCustomNumber
    }
}
