/*
 * Read-only view of one saved timesheet entry: a single date and its hours rather than a week. The
 * category, activity, job and customer appear as ids rather than wrapped objects.
 */
using System;
using VALNEVIK.Huxley.API.Entities.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Timesheet
{
    public class UITimesheetSummary : UIObject<ITimesheetSummary>
    {
        public UITimesheetSummary()
        {
        }

        public UITimesheetSummary(ITimesheetSummary summary) : base(summary)
        {
        }

        public int Id => BusinessObject.Id;
        public DateTime Date => BusinessObject.Date;
        public decimal Hour => BusinessObject.Hour;
        public bool HoursPaid => BusinessObject.HoursPaid;
        public int PayrollCategory => BusinessObject.PayrollCategory;
        /// <summary>
        /// Activity, Job and Customer are nullable, while PayrollCategory is a plain int and always
        /// has a value.
        /// </summary>
        public int? Activity => BusinessObject.Activity;
        public int? Job => BusinessObject.Job;
        public int? Customer => BusinessObject.Customer;
        public string Notes => BusinessObject.Notes;
        public string StartStopDescription => BusinessObject.StartStopDescription;
    }
}
