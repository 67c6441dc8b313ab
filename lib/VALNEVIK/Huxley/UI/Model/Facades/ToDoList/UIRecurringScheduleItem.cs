/*
 * Adds a local Checked tick to the recurring schedule row wrapper and exposes the row's ActionId.
 * Everything else comes from UIRecurringTransactionScheduleList.
 */
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.Model.Facades.RecurringTransactions;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>A recurring transaction that has fallen due, ticked to record it.</summary>
    public class UIRecurringScheduleItem : UIRecurringTransactionScheduleList
    {
        private bool _checked;

        public UIRecurringScheduleItem()
        {
        }

        public UIRecurringScheduleItem(IScheduleList row) : base(row)
        {
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; OnPropertyChanged(nameof(Checked)); }
        }

        /// <summary>
        /// Read from the wrapped schedule row on every access.
        /// </summary>
        public int ActionId => BusinessObject.ActionId;
    }
}
