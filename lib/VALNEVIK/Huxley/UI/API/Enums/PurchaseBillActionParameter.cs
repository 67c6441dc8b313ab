namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>What a screen opened with this parameter does first; TemplateScheduleEvent fills a new record from a recurring template.</summary>
    public enum PurchaseBillActionParameter
    {
        None,
        TemplateScheduleEvent,
        EnterTransactionFromScheduledEvent = TemplateScheduleEvent,
        EditScheduledEvent,
        EditTemplate = EditScheduledEvent,
        RecurringEntry = EnterTransactionFromScheduledEvent,
    }
}
