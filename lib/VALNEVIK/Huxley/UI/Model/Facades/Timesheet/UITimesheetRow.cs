/*
 * Backs one editable timesheet line. The container row the wrapper creates itself holds the seven
 * day cells, their ids, their dirty flags, the notes and the start/stop text. The payroll
 * category, activity, job and customer choices and the per-day paid flags live only in this
 * wrapper. Setting hours, notes or a selection raises PropertyChanged, but ids and dirty flags are
 * written silently. Code that saves a row must therefore take the selections from here and the
 * hours from the container, and it must set the dirty flags itself.
 */
using VALNEVIK.Huxley.LLBLDomain.Entities.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;

namespace VALNEVIK.Huxley.UI.Model.Facades.Timesheet
{
    /// <summary>A line of the timesheet grid: a payroll category (with activity, job, customer) and its hours on each day of the week.</summary>
    public class UITimesheetRow : UIObject<TimesheetContainerRow>
    {
        /// <summary>
        /// These selections are held on the wrapper only and are never copied into the container
        /// row; each setter stores the value and then raises PropertyChanged.
        /// </summary>
        private UIPayrollCategoriesLookup _payrollCategory;
        private UIActivity _activity;
        private UIJob _job;
        private UICard _customer;

        /// <summary>
        /// Always wraps a fresh empty container: there is no constructor taking an existing row, so
        /// every row starts blank.
        /// </summary>
        public UITimesheetRow() : base(new TimesheetContainerRow())
        {
        }

        public UIPayrollCategoriesLookup PayrollCategory
        {
            get { return _payrollCategory; }
            set { _payrollCategory = value; OnPropertyChanged(nameof(PayrollCategory)); }
        }

        public UIActivity Activity
        {
            get { return _activity; }
            set { _activity = value; OnPropertyChanged(nameof(Activity)); }
        }

        public UIJob Job
        {
            get { return _job; }
            set { _job = value; OnPropertyChanged(nameof(Job)); }
        }

        public UICard Customer
        {
            get { return _customer; }
            set { _customer = value; OnPropertyChanged(nameof(Customer)); }
        }

        /// <summary>
        /// Hours for the first day. Null means an empty cell, which is distinct from zero hours.
        /// Day2 to Day7 repeat the same pattern.
        /// </summary>
        public decimal? Day1
        {
            get { return BusinessObject.Day1; }
            set { BusinessObject.Day1 = value; OnPropertyChanged(nameof(Day1)); }
        }

        /// <summary>
        /// Id paired with Day1 in the container, null when the cell has none. Setting it raises no
        /// PropertyChanged, so bindings on it are not refreshed.
        /// </summary>
        public int? Day1Id
        {
            get { return BusinessObject.Day1Id; }
            set { BusinessObject.Day1Id = value; }
        }

        /// <summary>
        /// The Day1 setter never touches this flag, so whoever edits the hours decides when the
        /// cell counts as changed.
        /// </summary>
        public bool IsDay1Dirty
        {
            get { return BusinessObject.IsDay1Dirty; }
            set { BusinessObject.IsDay1Dirty = value; }
        }

        /// <summary>
        /// Plain auto-property that is not stored in the container. It is lost if only the business
        /// object is kept, and changing it raises no notification.
        /// </summary>
        public bool Day1HoursPaid { get; set; }

        public decimal? Day2
        {
            get { return BusinessObject.Day2; }
            set { BusinessObject.Day2 = value; OnPropertyChanged(nameof(Day2)); }
        }

        public int? Day2Id
        {
            get { return BusinessObject.Day2Id; }
            set { BusinessObject.Day2Id = value; }
        }

        public bool IsDay2Dirty
        {
            get { return BusinessObject.IsDay2Dirty; }
            set { BusinessObject.IsDay2Dirty = value; }
        }

        public bool Day2HoursPaid { get; set; }

        public decimal? Day3
        {
            get { return BusinessObject.Day3; }
            set { BusinessObject.Day3 = value; OnPropertyChanged(nameof(Day3)); }
        }

        public int? Day3Id
        {
            get { return BusinessObject.Day3Id; }
            set { BusinessObject.Day3Id = value; }
        }

        public bool IsDay3Dirty
        {
            get { return BusinessObject.IsDay3Dirty; }
            set { BusinessObject.IsDay3Dirty = value; }
        }

        public bool Day3HoursPaid { get; set; }

        public decimal? Day4
        {
            get { return BusinessObject.Day4; }
            set { BusinessObject.Day4 = value; OnPropertyChanged(nameof(Day4)); }
        }

        public int? Day4Id
        {
            get { return BusinessObject.Day4Id; }
            set { BusinessObject.Day4Id = value; }
        }

        public bool IsDay4Dirty
        {
            get { return BusinessObject.IsDay4Dirty; }
            set { BusinessObject.IsDay4Dirty = value; }
        }

        public bool Day4HoursPaid { get; set; }

        public decimal? Day5
        {
            get { return BusinessObject.Day5; }
            set { BusinessObject.Day5 = value; OnPropertyChanged(nameof(Day5)); }
        }

        public int? Day5Id
        {
            get { return BusinessObject.Day5Id; }
            set { BusinessObject.Day5Id = value; }
        }

        public bool IsDay5Dirty
        {
            get { return BusinessObject.IsDay5Dirty; }
            set { BusinessObject.IsDay5Dirty = value; }
        }

        public bool Day5HoursPaid { get; set; }

        public decimal? Day6
        {
            get { return BusinessObject.Day6; }
            set { BusinessObject.Day6 = value; OnPropertyChanged(nameof(Day6)); }
        }

        public int? Day6Id
        {
            get { return BusinessObject.Day6Id; }
            set { BusinessObject.Day6Id = value; }
        }

        public bool IsDay6Dirty
        {
            get { return BusinessObject.IsDay6Dirty; }
            set { BusinessObject.IsDay6Dirty = value; }
        }

        public bool Day6HoursPaid { get; set; }

        /// <summary>
        /// Day7 is the last cell: a week is always seven fixed fields rather than a list.
        /// </summary>
        public decimal? Day7
        {
            get { return BusinessObject.Day7; }
            set { BusinessObject.Day7 = value; OnPropertyChanged(nameof(Day7)); }
        }

        public int? Day7Id
        {
            get { return BusinessObject.Day7Id; }
            set { BusinessObject.Day7Id = value; }
        }

        public bool IsDay7Dirty
        {
            get { return BusinessObject.IsDay7Dirty; }
            set { BusinessObject.IsDay7Dirty = value; }
        }

        public bool Day7HoursPaid { get; set; }

        /// <summary>
        /// Kept in the container and not derived from Activity. Setting Activity to null leaves
        /// this flag unchanged, so the caller must keep the two in step.
        /// </summary>
        public bool IsActivityNull
        {
            get { return BusinessObject.IsActivityNull; }
            set { BusinessObject.IsActivityNull = value; }
        }

        /// <summary>
        /// Row-level flag, set independently of the IsDayNDirty flags; no setter here updates it.
        /// </summary>
        public bool IsDirty
        {
            get { return BusinessObject.IsDirty; }
            set { BusinessObject.IsDirty = value; }
        }

        public string Notes
        {
            get { return BusinessObject.Notes; }
            set { BusinessObject.Notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        /// <summary>
        /// Stored in the container and raises PropertyChanged, like Notes and the hours.
        /// </summary>
        public string StartStopDescription
        {
            get { return BusinessObject.StartStopDescription; }
            set { BusinessObject.StartStopDescription = value; OnPropertyChanged(nameof(StartStopDescription)); }
        }
    }
}
