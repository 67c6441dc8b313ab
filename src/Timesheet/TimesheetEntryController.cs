/*
 * Drives a weekly timesheet grid for one employee. It loads stored timesheet summaries for the
 * selected employee and date range and folds them into grid rows keyed by payroll category, job,
 * customer, activity, notes and start/stop text. Each summary's hours go into one of seven day
 * columns by its offset from StartDate. The row list is built lazily on first read and dropped on
 * reset, so the next read rebuilds it. Saving copies every grid row with its hours, stored ids and
 * dirty flags into the container the base controller processes; copying the previous period merges
 * its summaries into the same rows marked dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Payroll;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Services.PayrollAU;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.LLBLDomain.Entities.TimeBilling;
using VALNEVIK.Huxley.PresentationDomain.Constants;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Factories;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.Payroll;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Model.Facades.Timesheet;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.Utilities.Reflection;

namespace VALNEVIK.Huxley.UI.Controllers.Timesheet
{
    public class TimesheetEntryController : BaseControllerBusinessObject<IPresentationTimesheetService, ITimesheetSummary, UITimesheetSummary>, INotifyPropertyChanged
    {
        /// <summary>
        /// SetContainerWithObjectsToProcess and the service fallback in AddNewRow read this
        /// employee's Id without a null check, while GetDataObjectList and CopyFromPrevious return
        /// early when it is null.
        /// </summary>
        private UICard _selectedEmployee;

        #region Properties

        /// <summary>
        /// Assigning a new employee raises no PropertyChanged and does not clear TimesheetRowList,
        /// so already built rows stay until OnResetData drops them.
        /// </summary>
        public UICard SelectedEmployee
        {
            [DebuggerStepThrough]
            get => this._selectedEmployee;

            [DebuggerStepThrough]
            set => this._selectedEmployee = value;
        }

        /// <summary>
        /// Anchor of the seven day columns: a summary's column is its whole-day distance from this
        /// value, and it is the only date handed to the container on save.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// End of the range requested in GetDataObjectList; nothing else in this class reads it.
        /// </summary>
        public DateTime EndDate { get; set; }

        #endregion

        #region Services

        /// <summary>
        /// Each of these service properties calls CreateService on every access rather than keeping
        /// a reference.
        /// </summary>
        private IPresentationLookupService PayrollCategoryService => this.Context.CreateService<IPresentationLookupService>(false);

        private IActivityService ActivityService => this.Context.CreateService<IActivityService>(false);

        private ICardService CardService => this.Context.CreateService<ICardService>(false);

        private IJobService JobService => this.Context.CreateService<IJobService>(false);

        private IActivitySlipService ActivitySlipService => this.Context.CreateService<IActivitySlipService>(false);

        private ITimesheetEntryService TimesheetEntryService => this.Context.CreateService<ITimesheetEntryService>(false);

        private IWagesPayrollCategoryService HourlyPayrollCategoryService => this.Context.CreateService<IWagesPayrollCategoryService>(false);

        #endregion

        #region Context

        /// <summary>
        /// Narrows the base context to the timesheet-specific interface; the explicit cast throws
        /// InvalidCastException if the base context is of another type.
        /// </summary>
        private ITimesheetEntryContext Context => (ITimesheetEntryContext)base.Context;

        #endregion

        /// <summary>
        /// Fills the save container before the base controller processes it, then appends the
        /// current record's local validation results to the shared results list.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            ITimesheetEntryContainer timesheetContainer = (ITimesheetEntryContainer)container;

            timesheetContainer.StartDate = this.StartDate;
            // Dereferenced without a check, so an employee must be selected before saving.
            timesheetContainer.SelectedEmployeeId = this.SelectedEmployee.Id;
            // Reading TimesheetRowList here builds the rows from DataList if they were not built
            // yet.
            timesheetContainer.TimesheetRows = this.SetTimesheetContainerRowsToProcess();

            // DataRecord may be null, in which case no validation results are added.
            var validatable = this.DataRecord;
            if (validatable != null)
            {
                results.AddRange(validatable.ValidationResultsLocal());
            }
        }

        /// <summary>
        /// Maps each grid row one to one onto a TimesheetContainerRow, carrying hours, stored id
        /// and dirty flag side by side for each of the seven columns, plus the row-level dirty and
        /// activity flags.
        /// </summary>
        private IEnumerable<TimesheetContainerRow> SetTimesheetContainerRowsToProcess()
        {
            var listPositions = new List<TimesheetContainerRow>();
            foreach (var row in this.TimesheetRowList)
            {
                // A missing payroll category becomes 0 and a missing customer or job becomes null,
                // the same conventions BuildRowList uses when matching summaries to rows.
                listPositions.Add(new TimesheetContainerRow
                {
                    Activity = row.Activity?.BusinessObject,
                    CustomerId = row.Customer?.Id,
                    JobId = row.Job?.Id,
                    PayrollCategoryId = row.PayrollCategory == null ? 0 : row.PayrollCategory.Id,
                    Day1 = row.Day1,
                    Day1Id = row.Day1Id,
                    IsDay1Dirty = row.IsDay1Dirty,
                    Day2 = row.Day2,
                    Day2Id = row.Day2Id,
                    IsDay2Dirty = row.IsDay2Dirty,
                    Day3 = row.Day3,
                    Day3Id = row.Day3Id,
                    IsDay3Dirty = row.IsDay3Dirty,
                    Day4 = row.Day4,
                    Day4Id = row.Day4Id,
                    IsDay4Dirty = row.IsDay4Dirty,
                    Day5 = row.Day5,
                    Day5Id = row.Day5Id,
                    IsDay5Dirty = row.IsDay5Dirty,
                    Day6 = row.Day6,
                    Day6Id = row.Day6Id,
                    IsDay6Dirty = row.IsDay6Dirty,
                    Day7 = row.Day7,
                    Day7Id = row.Day7Id,
                    IsDay7Dirty = row.IsDay7Dirty,
                    IsActivityNull = row.IsActivityNull,
                    IsDirty = row.IsDirty,
                    Notes = row.Notes,
                    StartStopDescription = row.StartStopDescription
                });
            }

            return listPositions;
        }

        /// <summary>
        /// After a successful save, shows an information alert when the context reports the
        /// timesheet as paid to the employee or its hours as paid.
        /// </summary>
        protected override void OnProcessContainerSuccess()
        {
            if (this.Context.IsPaidToEmployee || this.Context.IsHoursPaid)
            {
                MessageBoxAlert.Show(MessageBoxAlertType.Information, Languages.TimesheetEntry_Timesheet_UsedOnPayroll);
            }
        }

        /// <summary>
        /// Returns null when no employee is selected; otherwise asks the context for the employee's
        /// container over StartDate through EndDate and returns its summary list.
        /// </summary>
        protected override IEnumerable<ITimesheetSummary> GetDataObjectList()
        {
            return this.SelectedEmployee == null ? null : this.Context.GetTimesheetContainer(this.SelectedEmployee.Id, this.StartDate, this.EndDate).TimesheetList;
        }

        /// <summary>
        /// Dropping the cached rows makes the next read of TimesheetRowList rebuild them; the
        /// setter raises PropertyChanged unless the cache was already null.
        /// </summary>
        protected override void OnResetData(bool repopulateOnly)
        {
            base.OnResetData(repopulateOnly);

            this.TimesheetRowList = null;
        }

        protected override void OnAfterInitializedController()
        {
            base.OnAfterInitializedController();

            // In edit mode the parameters are read as an object array whose first element is the
            // employee id; a null array or one whose length is not two leaves SelectedEmployee
            // untouched.
            if (this.EntInfo.Mode == EditMode.Edit)
            {
                object[] final = (object[])this.EntInfo.Parameters;
                if (final != null && final.Count() == 2)
                {
                    // A first element that is not an int, or is 0, means no employee is
                    // preselected.
                    var employeeId = final[0] is int ? (int)final[0] : 0;

                    if (employeeId != 0)
                    {
                        UICard tempEmployee = this.ConstructUIModel<ICard, UICard>(this.CardService.GetItemById(employeeId));

                        this.SelectedEmployee = tempEmployee;
                    }
                }
            }
        }

        #region Private methods

        /// <summary>
        /// Creates a fresh grid row for one summary, turning its payroll category, activity, job
        /// and customer ids into UI models, then writes its hours with overwrite on since the row
        /// is new. When a container with preloaded line lists is passed, activities, jobs and
        /// customers come from those lists instead of one service call per id.
        /// </summary>
        private UITimesheetRow AddNewRow(UITimesheetSummary summary, bool isDirty, ITimesheetEntryContainer container = null)
        {
            var returnRow = new UITimesheetRow();

            // 0 is the no-category value, matching GetPayrollCategoryId.
            if (summary.PayrollCategory != 0)
            {
                UIPayrollCategoriesLookup uiEmpPayrollCategory;

                // Uses the cached employee categories when set; otherwise queries the employee's
                // hourly wages category lookup and takes the entry with the matching id.
                if (this.EmployeePayrollCategories != null)
                {
                    uiEmpPayrollCategory = this.EmployeePayrollCategories.FirstOrDefault(x => x.Id == summary.PayrollCategory);
                }
                else
                {
                    uiEmpPayrollCategory =
                        new UIPayrollCategoriesLookup(this.PayrollCategoryService.GetHourlyWagesPayrollCategoryLookupByEmployeeCard(this.SelectedEmployee.Id)
                                                                                        .Where(x => x.Id == summary.PayrollCategory)
                                                                                        .FirstOrDefault());
                }

                this.SetupUIModel(uiEmpPayrollCategory);

                returnRow.PayrollCategory = uiEmpPayrollCategory;
            }

            if (summary.Activity.HasValue)
            {
                // Prefers the container's preloaded activities; when the container or its list is
                // null it falls back to a service lookup by id.
                var activity = container?.LineActivities != null
                               ? container.LineActivities.FirstOrDefault(j => j.Id.Equals(summary.Activity.Value))
                               : this.ActivityService.GetItemById(summary.Activity.Value);

                var uiActivity = new UIActivity(activity);

                this.SetupUIModel(uiActivity);

                returnRow.Activity = uiActivity;
                // For rows built with isDirty false this makes IsActivityNull false with an
                // activity and true without one; for rows built with isDirty true both values are
                // the reverse. DeleteLine reads this flag together with Activity to pick the
                // delete list.
                returnRow.IsActivityNull = isDirty;
            }
            else
            {
                returnRow.IsActivityNull = !isDirty;
            }

            if (summary.Job.HasValue)
            {
                var job = container?.LineJobs != null ? container.LineJobs.FirstOrDefault(j => j.Id.Equals(summary.Job.Value))
                          : this.JobService.GetItemById(summary.Job.Value);

                var uiJob = new UIJob(job);

                this.SetupUIModel(uiJob);

                returnRow.Job = uiJob;
            }

            if (summary.Customer.HasValue)
            {
                var customer = container?.LineCustomers != null ? container.LineCustomers
                               .FirstOrDefault(j => j.Id.Equals(summary.Customer.Value)) : this.CardService.GetItemById(summary.Customer.Value);

                var uiCustomer = new UICard(customer);

                this.SetupUIModel(uiCustomer);

                returnRow.Customer = uiCustomer;
            }

            returnRow.Notes = summary.Notes;
            returnRow.StartStopDescription = summary.StartStopDescription;

            // A row built from copied summaries is dirty as a whole, which TimesheetHasUnsavedData
            // and TimesheetFirstLineWithoutHours check.
            returnRow.IsDirty = isDirty;

            this.SetDayDetailsOnRowFromSummary(summary, returnRow, isDirty, true);

            return returnRow;
        }

        /// <summary>
        /// Puts one summary's hours into the column given by its date offset and returns whether
        /// that column already held non-zero hours before the call. With overwriteIfExisting false
        /// an occupied column is left alone, which is how BuildRowList detects that it needs
        /// another row; with true the column is written either way.
        /// </summary>
        private bool SetDayDetailsOnRowFromSummary(UITimesheetSummary summary, UITimesheetRow uiTimesheetRow, bool isDirty, bool overwriteIfExisting)
        {
            // Absolute difference, so a summary dated before StartDate is placed by its distance
            // too. TimeSpan.Days truncates, so 2 days 20 hours lands in case 2 (Day3); a Monday
            // StartDate and a Thursday summary give 3 days, case 3, column Day4.
            TimeSpan diffResult = this.StartDate > summary.Date ? this.StartDate - summary.Date : summary.Date - this.StartDate;
            switch (diffResult.Days)
            {
                case 0:
                    // A column counts as occupied only when it holds a value other than 0, so null
                    // or zero hours can be filled without adding a row.
                    var newResult = uiTimesheetRow.Day1.HasValue && uiTimesheetRow.Day1 != 0;

                    if (!newResult || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day1 = summary.Hour;
                        uiTimesheetRow.IsDay1Dirty = isDirty;
                        // Only stored summaries (isDirty false) set the cell's Id and HoursPaid;
                        // dirty copies change hours and the dirty flag but leave any existing Id
                        // in place.
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day1Id = summary.Id;
                            uiTimesheetRow.Day1HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult;
                case 1:
                    var newResult2 = uiTimesheetRow.Day2.HasValue && uiTimesheetRow.Day2 != 0;

                    if (!newResult2 || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day2 = summary.Hour;
                        uiTimesheetRow.IsDay2Dirty = isDirty;
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day2Id = summary.Id;
                            uiTimesheetRow.Day2HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult2;
                case 2:
                    var newResult3 = uiTimesheetRow.Day3.HasValue && uiTimesheetRow.Day3 != 0;

                    if (!newResult3 || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day3 = summary.Hour;
                        uiTimesheetRow.IsDay3Dirty = isDirty;
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day3Id = summary.Id;
                            uiTimesheetRow.Day3HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult3;
                case 3:
                    var newResult4 = uiTimesheetRow.Day4.HasValue && uiTimesheetRow.Day4 != 0;

                    if (!newResult4 || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day4 = summary.Hour;
                        uiTimesheetRow.IsDay4Dirty = isDirty;
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day4Id = summary.Id;
                            uiTimesheetRow.Day4HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult4;
                case 4:
                    var newResult5 = uiTimesheetRow.Day5.HasValue && uiTimesheetRow.Day5 != 0;

                    if (!newResult5 || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day5 = summary.Hour;
                        uiTimesheetRow.IsDay5Dirty = isDirty;
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day5Id = summary.Id;
                            uiTimesheetRow.Day5HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult5;
                case 5:
                    var newResult6 = uiTimesheetRow.Day6.HasValue && uiTimesheetRow.Day6 != 0;

                    if (!newResult6 || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day6 = summary.Hour;
                        uiTimesheetRow.IsDay6Dirty = isDirty;
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day6Id = summary.Id;
                            uiTimesheetRow.Day6HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult6;
                case 6:
                    var newResult7 = uiTimesheetRow.Day7.HasValue && uiTimesheetRow.Day7 != 0;

                    if (!newResult7 || overwriteIfExisting)
                    {
                        uiTimesheetRow.Day7 = summary.Hour;
                        uiTimesheetRow.IsDay7Dirty = isDirty;
                        if (!isDirty)
                        {
                            uiTimesheetRow.Day7Id = summary.Id;
                            uiTimesheetRow.Day7HoursPaid = summary.HoursPaid;
                        }
                    }

                    return newResult7;
                default:
                    // Offsets of seven days or more fall outside the grid and throw, so every
                    // summary passed in must lie within seven days of StartDate.
                    throw new InvalidOperationException("Invalid day");
            }
        }

        private int GetPayrollCategoryId(UIPayrollCategoriesLookup payrollcategory)
        {
            // Unlike the other Id helpers, this one returns 0 rather than null when there is no
            // category.
            return payrollcategory == null || payrollcategory.BusinessObject == null ? 0 : payrollcategory.Id;
        }

        /// <summary>
        /// A wrapper with no business object counts as no job, giving null to compare with the
        /// summary's nullable Job.
        /// </summary>
        private int? GetJobId(UIJob job)
        {
            return job == null || job.BusinessObject == null ? (int?)null : job.Id;
        }

        private int? GetCustomerId(UICard customer)
        {
            return customer == null || customer.BusinessObject == null ? (int?)null : customer.Id;
        }

        private int? GetActivityId(UIActivity activity)
        {
            return activity == null || activity.BusinessObject == null ? (int?)null : activity.Id;
        }

        #endregion

        /// <summary>
        /// When set, AddNewRow looks payroll categories up here instead of calling the lookup
        /// service; an id missing from this list yields null from FirstOrDefault.
        /// </summary>
        public IEnumerable<UIPayrollCategoriesLookup> EmployeePayrollCategories { get; set; }

        /// <summary>
        /// True when any row, or any of its seven day cells, is flagged dirty; reading it builds
        /// the row list if needed.
        /// </summary>
        public bool TimesheetHasUnsavedData =>
            this.TimesheetRowList.Where(x => x.IsDirty || x.IsDay1Dirty || x.IsDay2Dirty || x.IsDay3Dirty || x.IsDay4Dirty || x.IsDay5Dirty || x.IsDay6Dirty || x.IsDay7Dirty).Count() > 0;

        /// <summary>
        /// First dirty row with neither a stored id nor non-zero hours in any of the seven columns;
        /// null and 0 both count as empty.
        /// </summary>
        public UITimesheetRow TimesheetFirstLineWithoutHours => this.TimesheetRowList.FirstOrDefault(x => x.IsDirty &&
                                                                                                         (!x.Day1Id.HasValue || x.Day1Id == 0) && (!x.Day2Id.HasValue || x.Day2Id == 0) &&
                                                                                                         (!x.Day3Id.HasValue || x.Day3Id == 0) && (!x.Day5Id.HasValue || x.Day5Id == 0) &&
                                                                                                         (!x.Day4Id.HasValue || x.Day4Id == 0) && (!x.Day6Id.HasValue || x.Day6Id == 0) &&
                                                                                                         (!x.Day7Id.HasValue || x.Day7Id == 0) &&
                                                                                                         (!x.Day1.HasValue || x.Day1 == 0) && (!x.Day2.HasValue || x.Day2 == 0) &&
                                                                                                         (!x.Day3.HasValue || x.Day3 == 0) && (!x.Day4.HasValue || x.Day4 == 0) &&
                                                                                                         (!x.Day5.HasValue || x.Day5 == 0) && (!x.Day6.HasValue || x.Day6 == 0) &&
                                                                                                         (!x.Day7.HasValue || x.Day7 == 0));

        /// <summary>
        /// Checks the loaded summaries in DataList, not the grid rows, so copied activity rows that
        /// are not saved do not count.
        /// </summary>
        public bool TimesheetHasActivities => this.DataList.Any(x => x.Activity.HasValue);

        /// <summary>
        /// Merges summaries into timesheetRowList: each summary goes to the first row with the same
        /// key whose day column is free, and a new row is appended when no row matches or every
        /// match has that column occupied. Two stored summaries with the same key on the same day
        /// end up in two rows.
        /// </summary>
        private void BuildRowList(IEnumerable<UITimesheetSummary> summaries, UITimesheetRowList timesheetRowList, bool isDirty, ITimesheetEntryContainer container = null)
        {
            foreach (var summary in summaries)
            {
                // Rows match on payroll category id (0 for none), job, customer and activity ids
                // (null for none), notes and start/stop text; ToList fixes the matches before any
                // row is added to the list.
                var rows = timesheetRowList.Where(x => this.GetPayrollCategoryId(x.PayrollCategory) == summary.PayrollCategory &&
                                                       this.GetJobId(x.Job) == summary.Job &&
                                                       this.GetCustomerId(x.Customer) == summary.Customer &&
                                                       this.GetActivityId(x.Activity) == summary.Activity && x.Notes == summary.Notes && x.StartStopDescription == summary.StartStopDescription).ToList();

                if (!rows.Any())
                {
                    timesheetRowList.Add(this.AddNewRow(summary, isDirty, container));

                    continue;
                }

                int index = 0;
                foreach (var row in rows)
                {
                    index++;
                    // False means the column was free and has just been filled, so this summary is
                    // placed and the search stops.
                    if (!this.SetDayDetailsOnRowFromSummary(summary, row, isDirty, false))
                    {
                        break;
                    }

                    // An occupied column on a row that is not the last match moves on to the next
                    // matching row.
                    if (index != rows.Count())
                    {
                        continue;
                    }

                    // Every matching row had this column occupied, so the summary gets its own
                    // row, written with overwrite on.
                    var newUiTimesheetRow = this.AddNewRow(summary, isDirty, container);

                    timesheetRowList.Add(newUiTimesheetRow);

                    break;
                }
            }
        }

        #region Data building

        /// <summary>
        /// Cached grid rows; null means not built yet or reset.
        /// </summary>
        private UITimesheetRowList _resultList;

        public UITimesheetRowList TimesheetRowList
        {
            get
            {
                if (this._resultList != null)
                {
                    return this._resultList;
                }

                this._resultList = new UITimesheetRowList();

                // Built from DataList as stored data (isDirty false), with the context's container
                // object supplying preloaded activities, jobs and customers.
                this.BuildRowList(this.DataList, this._resultList, false, this.Context.GetContainerObject());

                this.SetupUIModel(this._resultList);

                return this._resultList;
            }

            private set
            {
                // Assigning the same instance, including null over null, raises no notification.
                if (ReferenceEquals(this._resultList, value))
                {
                    return;
                }
                this._resultList = value;
                this.RaisePropertyChanged(() => this.TimesheetRowList);
            }
        }

        #endregion

        public bool WarnTransNoJobAssigned
        {
            get
            {
                // Returns false when company preferences are not loaded.
                if (this.CompanyPreferences == null)
                {
                    return false;
                }

                return this.CompanyPreferences.WarnTransactionNoJobAssigned;
            }
        }

        #region DaysBindings

        /// <summary>
        /// Weekday of column Day1: the company's timesheet week start when timesheets are enabled,
        /// otherwise Monday. Each following DayNWeek is the day after the previous one, wrapping
        /// Sunday to Monday, so a Wednesday start gives Thursday through Tuesday for Day2 to Day7.
        /// </summary>
        public DayOfWeek Day1Week
        {
            get
            {
                return this.CompanyPreferences.UseTimesheets ? this.CompanyPreferences.UseTimesheetsWeekStarts : DayOfWeek.Monday;
            }
        }

        public DayOfWeek Day2Week
        {
            get
            {
                switch (this.Day1Week)
                {
                    case DayOfWeek.Monday:
                        return DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        return DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        return DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        return DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        return DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        return DayOfWeek.Sunday;
                    case DayOfWeek.Sunday:
                        return DayOfWeek.Monday;
                }

                // Reached only for a value outside the seven named days.
                return DayOfWeek.Tuesday;
            }
        }

        public DayOfWeek Day3Week
        {
            get
            {
                switch (this.Day2Week)
                {
                    case DayOfWeek.Monday:
                        return DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        return DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        return DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        return DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        return DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        return DayOfWeek.Sunday;
                    case DayOfWeek.Sunday:
                        return DayOfWeek.Monday;
                }
                return DayOfWeek.Wednesday;
            }
        }

        public DayOfWeek Day4Week
        {
            get
            {
                switch (this.Day3Week)
                {
                    case DayOfWeek.Monday:
                        return DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        return DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        return DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        return DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        return DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        return DayOfWeek.Sunday;
                    case DayOfWeek.Sunday:
                        return DayOfWeek.Monday;
                }
                return DayOfWeek.Thursday;
            }
        }

        public DayOfWeek Day5Week
        {
            get
            {
                switch (this.Day4Week)
                {
                    case DayOfWeek.Monday:
                        return DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        return DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        return DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        return DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        return DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        return DayOfWeek.Sunday;
                    case DayOfWeek.Sunday:
                        return DayOfWeek.Monday;
                }
                return DayOfWeek.Friday;
            }
        }

        public DayOfWeek Day6Week
        {
            get
            {
                switch (this.Day5Week)
                {
                    case DayOfWeek.Monday:
                        return DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        return DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        return DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        return DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        return DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        return DayOfWeek.Sunday;
                    case DayOfWeek.Sunday:
                        return DayOfWeek.Monday;
                }
                return DayOfWeek.Saturday;
            }
        }

        public DayOfWeek Day7Week
        {
            get
            {
                switch (this.Day6Week)
                {
                    case DayOfWeek.Monday:
                        return DayOfWeek.Tuesday;
                    case DayOfWeek.Tuesday:
                        return DayOfWeek.Wednesday;
                    case DayOfWeek.Wednesday:
                        return DayOfWeek.Thursday;
                    case DayOfWeek.Thursday:
                        return DayOfWeek.Friday;
                    case DayOfWeek.Friday:
                        return DayOfWeek.Saturday;
                    case DayOfWeek.Saturday:
                        return DayOfWeek.Sunday;
                    case DayOfWeek.Sunday:
                        return DayOfWeek.Monday;
                }
                return DayOfWeek.Sunday;
            }
        }

        #endregion

        private ValidationCodes _deleteCode;

        public ValidationCodes DeleteCode
        {
            [DebuggerStepThrough]
            get => this._deleteCode;

            [DebuggerStepThrough]
            set => this._deleteCode = value;
        }

        /// <summary>
        /// Deletes every summary currently in DataList, passing the ids of summaries with an
        /// activity and the ids of the rest as separate lists to the container service.
        /// </summary>
        public void ClearTimesheets()
        {
            var activityIds = this.DataList.Where(x => x.Activity.HasValue).Select(uiSlip => uiSlip.Id).ToList();

            var nonActivityIds = this.DataList.Where(x => !x.Activity.HasValue).Select(uiTimesheet => uiTimesheet.Id).ToList();

            var timesheet = this.Context.CreateService<ITimesheetEntryContainerService>(false);
            timesheet.DeleteTimesheets(activityIds, nonActivityIds);
        }

        /// <summary>
        /// Deletes the stored entries behind one grid row; only day cells whose Id has a value are
        /// sent, so cells without one contribute nothing.
        /// </summary>
        public void DeleteLine(UITimesheetRow row)
        {
            var timesheetIds = new List<int>();
            var activityTimesheetIDs = new List<int>();

            if (row.Day1Id.HasValue)
            {
                timesheetIds.Add(row.Day1Id.Value);
            }

            if (row.Day2Id.HasValue)
            {
                timesheetIds.Add(row.Day2Id.Value);
            }

            if (row.Day3Id.HasValue)
            {
                timesheetIds.Add(row.Day3Id.Value);
            }

            if (row.Day4Id.HasValue)
            {
                timesheetIds.Add(row.Day4Id.Value);
            }

            if (row.Day5Id.HasValue)
            {
                timesheetIds.Add(row.Day5Id.Value);
            }

            if (row.Day6Id.HasValue)
            {
                timesheetIds.Add(row.Day6Id.Value);
            }

            if (row.Day7Id.HasValue)
            {
                timesheetIds.Add(row.Day7Id.Value);
            }

            // A row without any stored ids makes no service call.
            if (!timesheetIds.Any())
            {
                return;
            }

            // All of the row's ids go to one list: the activity list when the row has an activity
            // and IsActivityNull is false, otherwise the plain timesheet list.
            if (!row.IsActivityNull && row.Activity != null)
            {
                activityTimesheetIDs = timesheetIds;

                timesheetIds = new List<int>();
            }

            var timesheet = this.Context.CreateService<ITimesheetEntryContainerService>(false);
            timesheet.DeleteTimesheets(activityTimesheetIDs.ToList(), timesheetIds.ToList());
        }

        /// <summary>
        /// Merges the previous period's summaries for the selected employee into the current rows
        /// as dirty entries. It returns how many summaries were copied, not how many rows were
        /// added, and returns 0 when no employee is selected or the previous container has no list.
        /// </summary>
        public int CopyFromPrevious()
        {
            if (this.SelectedEmployee == null)
            {
                return 0;
            }

            var containerTimesheetService = this.Context.CreateService<ITimesheetEntryContainerService>(false);

            var container = containerTimesheetService.GetPreviousTimesheetSummary(this.SelectedEmployee.Id, this.StartDate);

            var summaries = container.TimesheetList;

            if (summaries == null)
            {
                return 0;
            }

            var uiTimesheetSummaries = new UIModelList<UITimesheetSummary, ITimesheetSummary>(summaries);

            // With overwrite off, copied hours fill only empty or zero columns of matching rows,
            // and a clash adds a new dirty row instead of replacing stored hours; the previous
            // container also supplies its preloaded activities, jobs and customers.
            this.BuildRowList(uiTimesheetSummaries, this.TimesheetRowList, true, container);

            // Calls SetupUIModel again on the whole list after the merge may have appended new
            // rows.
            this.SetupUIModel(this.TimesheetRowList);

            return summaries.Count();
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the name ObjectDescriber.GetName derives from the lambda,
        /// such as () =&gt; this.TimesheetRowList; nothing happens when there are no subscribers.
        /// </summary>
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(ObjectDescriber.GetName(property)));
            }
        }
    }
}
