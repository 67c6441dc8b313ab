using VALNEVIK.Huxley.Presentation.API.PresentationEntities;

namespace VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions
{
    /// <summary>A row of the full list of recurring transactions.</summary>
    public class UIRecurringTransactions : UIRecurringTransactionScheduleList
    {
        public UIRecurringTransactions()
        {
        }

        public UIRecurringTransactions(IScheduleList row) : base(row)
        {
        }
    }
}
