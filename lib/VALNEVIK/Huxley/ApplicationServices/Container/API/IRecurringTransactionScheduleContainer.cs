namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>A recurring transaction of one kind as the schedule screen saves it, with the transaction a new template is made from.</summary>
    public interface IRecurringTransactionScheduleContainer<TEntity, TTemplate, TCreateAction, TPromptUserToCreateAction> : IRecurringTransactionScheduleContainerBase
    {
        new TEntity Entity { get; set; }
        TCreateAction CreateAction { get; set; }
        TPromptUserToCreateAction PromptUserToCreateAction { get; set; }
        bool IsPeriodicSchedule { get; set; }
    }
}
