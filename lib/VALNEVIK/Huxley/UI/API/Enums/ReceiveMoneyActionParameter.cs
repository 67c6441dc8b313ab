namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>What a screen opened with this parameter does first; TemplateScheduleEvent fills a new record from a recurring template.</summary>
    public enum ReceiveMoneyActionParameter
    {
        None,
        TemplateScheduleEvent,
        ScheduledTransaction = TemplateScheduleEvent,
        Actions
    }
}
