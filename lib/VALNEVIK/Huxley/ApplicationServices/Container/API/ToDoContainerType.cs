namespace VALNEVIK.Huxley.ApplicationServices.Container.API
{
    /// <summary>Which to-do list tab's work the to-do list container saves.</summary>
    public enum ToDoContainerType
    {
        Transaction,
        RecurringTransactions,
        ContactLog
    }
}
