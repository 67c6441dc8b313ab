/*
 * Holds the one date used by the to-do list actions and validates it. The object acts as its own
 * business object, so validation runs on this instance's field. ValidationResultsLocal yields at
 * most one error, checking for a missing date before a locked period.
 */
using System;
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Model.Facades.ToDoList
{
    /// <summary>The date the to-do list records or pays on: today unless changed; it must be given and be out of locked periods.</summary>
    public class UITransactionDate : UIObject<IUITransactionDate>, IUITransactionDate
    {
        private DateTime _transactionDate = DateUtility.TodayForClient();

        public UITransactionDate()
        {
            // Makes the object its own IUITransactionDate, so base-class code reading
            // BusinessObject gets this instance.
            BusinessObject = this;
        }

        public DateTime TransactionDate
        {
            get { return _transactionDate; }
            set { _transactionDate = value; OnPropertyChanged(nameof(TransactionDate)); }
        }

        public override IEnumerable<IUIValidationResult> ValidationResultsLocal()
        {
            // A null Context leaves preferences null, which turns the lock check below off.
            var preferences = Context?.CompanyPreferences;
            if (TransactionDate == default(DateTime))
            {
                yield return new UIValidationResult(this, nameof(TransactionDate), Severity.Error, "Enter a date.");
            }
            else if (preferences != null && preferences.LockPeriods && preferences.LockDate.HasValue && TransactionDate.Date < preferences.LockDate.Value.Date)
            {
                // Only the date parts are compared. A transaction at 16:00 on the lock day itself
                // passes, while one on the day before fails.
                yield return new UIValidationResult(this, nameof(TransactionDate), Severity.Error, "The date falls in a locked period.");
            }
        }
    }
}
