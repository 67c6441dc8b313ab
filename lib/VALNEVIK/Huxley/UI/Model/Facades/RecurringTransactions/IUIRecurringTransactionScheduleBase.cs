namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>A recurring transaction's schedule as the schedule screen edits it.</summary>
    public interface IUIRecurringTransactionScheduleBase
    {
    }
}
