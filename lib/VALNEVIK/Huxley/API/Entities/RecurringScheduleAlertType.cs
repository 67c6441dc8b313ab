namespace VALNEVIK.Huxley.API.Entities
{
    /// <summary>What happens when a recurring transaction falls due.</summary>
    public enum RecurringScheduleAlertType
    {
        RemindUserToRecordTheTransaction,
        AutomaticallyRecordThisTransaction
    }
}
