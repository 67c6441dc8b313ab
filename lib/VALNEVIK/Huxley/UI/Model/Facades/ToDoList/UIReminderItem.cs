/*
 * The same schedule row wrapper without a tick, adding the row's Type under the name ScheduleType.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>A recurring transaction the user is reminded to record.</summary>
    public class UIReminderItem : UIRecurringTransactionScheduleList
    {
        public UIReminderItem()
        {
        }

        public UIReminderItem(IScheduleList row) : base(row)
        {
        }

        public ScheduleType ScheduleType => BusinessObject.Type;
    }
}
