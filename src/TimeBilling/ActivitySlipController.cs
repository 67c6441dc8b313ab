using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VALNEVIK.Huxley.API.Configuration;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.TimeBilling;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Reporting;
using VALNEVIK.Huxley.API.Services.TimeBilling;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.ExceptionReporting;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Jobs;
using VALNEVIK.Huxley.UI.Model.Facades.TimeBilling;
using VALNEVIK.Huxley.UI.Utilities;
using VALNEVIK.Huxley.Utilities;
using VALNEVIK.Huxley.API.Utilities;
using BWMigrationHelper;
using VALNEVIK.Huxley.API.Entities.PayrollAU;

namespace VALNEVIK.Huxley.UI.Controllers.TimeBilling
{
    /// <summary>
    ///     Controller for a single activity slip.
    /// </summary>
    public class ActivitySlipController :
        BaseControllerRootEntity<IIntActivitySlipService, IActivitySlip, UIActivitySlip>
    {
        /// <summary>
        ///     the Activity for the incoming item to be used for validation when object is loaded
        /// </summary>
        private IActivity _selectedActivity;

        /// <summary>
        /// the PayrollCategory for the incoming item to be used for validation when object is loaded
        /// </summary>
        private IWagesPayrollCategory _selectedPayrollCategory;

        /// <summary>
        ///     to manage the dirty activities logic
        /// </summary>
        private bool _isDirty;

        public bool IsDirty
        {
            get => _isDirty;
            set => _isDirty = value;
        }

        /// <summary>
        /// Gets or sets value of the last used Activity
        /// </summary>
        public UIActivity LastUsedActivity { get; set; }

        /// <summary>
        /// Gets or sets value of the last used IsHourly
        /// </summary>
        public bool LastUsedIsHourly { get; set; }

        /// <summary>
        /// Gets or sets value of the last used IsChargeable
        /// </summary>
        public bool LastUsedIsChargeable { get; set; }

        /// <summary>
        /// Gets the Activity Service from the UI's Active Service Factory
        /// </summary>
        public IActivityService ActivityService => Context.CreateService<IIntActivityService>();

        /// <summary>
        /// Gets the current activity
        /// </summary>
        public UIActivity CurrentActivity =>
            ConstructUIModel<IActivity, UIActivity>(ActivityService.GetItemById(LastUsedActivity.Id));

        /// <summary>
        /// The activity id
        /// </summary>
        private int _activityid;

        /// <summary>
        /// Gets or sets the activity id
        /// </summary>
        public int ActivityId
        {
            get => _activityid;
            set => _activityid = value;
        }

        /// <summary>
        /// Gets whether to show IncludeTimeSheet checkbox
        /// </summary>
        public bool ShowIncludeTimeSheet
        {
            get
            {
                return DataRecord.Card != null && ComplianceRegion == ComplianceRegion.ANZ &&
                       CompanyPreferences.UseTimesheets &&
                       CompanyPreferences.UseTimesheetsAction ==
                       PreferencesUseTimesheetsAction.Synchronise &&
                       DataRecord.Card.Type == CardType.Employee;
            }
        }

        private int _cardid;
        /// <summary>
        /// Gets or sets the card id.
        /// </summary>
        public int CardID { set => _cardid = value; get => _cardid; }

        #region Dirty properties

        /// <summary>
        /// Get the Instance of a Time and Billing Context
        /// </summary>
        public new IActivitySlipContext Context => (IActivitySlipContext)base.Context;
        
        /// <summary>
        /// Gets the event id read
        /// </summary>
        public string EventIdRead =>
            Context.GetContainerObject() is null
                ? Context.GetNewContainerObject().NextEventId
                : Context.GetContainerObject().NextEventId;

        /// <summary>
        /// Gets the UsebillingUnitForActivityslip
        /// </summary>
        public bool UsebillingUnitForActivityslip => Context.UserPreferences.UseBillingUnitForActivitySlips;

        /// <summary>
        /// Gets the RoundTimerCalculatedTime
        /// </summary>
        public bool RoundTimerCalculatedTime => Context.UserPreferences.RoundTimerCalculatedTime;

        /// <summary>
        /// Gets the RoundTimerCalculatedTimeAction
        /// </summary>
        public int RoundTimerCalculatedTimeAction => (int)Context.UserPreferences.RoundTimerCalculatedTimeAction;

        /// <summary>
        /// Gets the RoundTimerCalculatedTimeIncrements
        /// </summary>
        public int RoundTimerCalculatedTimeIncrements => Context.UserPreferences.RoundTimerCalculatedTimeIncrements;

        /// <summary>
        /// Sets the container with objects to process
        /// </summary>
        /// <param name="container"></param>
        /// <param name="results"></param>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // The base step runs first so the container holds its shared objects even when this
            // slip is skipped below.
            base.SetContainerWithObjectsToProcess(container, results);

            var activitySlipContainer = container as IActivitySlipContainer;
            if (activitySlipContainer == null)
            {
                return;
            }

            // A record that cannot be saved is left out of the container and adds no local
            // validation results.
            if (!DataRecord.CanPerformSave)
            {
                return;
            }

            activitySlipContainer.ActivitySlip = DataRecord.BusinessObject;

            IUIValidatableLocal localValidation = DataRecord;

            if (localValidation != null)
            {
                results.AddRange(localValidation.ValidationResultsLocal());
            }
        }

        /// <summary>
        /// Returns a new ActivitySlip
        /// </summary>
        public override IActivitySlip GetNewItem()
        {
            // The card comes from the first entity parameter when it is positive, otherwise from
            // the stored online timer card id, and stays 0 if neither is set.
            int cardId = 0;
            if (EntInfo.Parameters != null)
            {
                // The cast assumes the first parameter is a boxed int; any other type throws here.
                int param0 = (int)EntInfo.Parameters[0];
                if (param0 > 0)
                {
                    cardId = param0;
                }
            }
            if (cardId == 0)
            {
                cardId = Context.SessionStore.GetInt(StoreKeys.OnlineTimerCardID, 0);
            }

            var container = Context.GetNewContainerObject();
            if (container != null)
            {
                container.ActivitySlip.ProviderCardId = cardId;
                return container.ActivitySlip;
            }

            // The base item is used only when no new container can be obtained, and then no
            // provider card id is set.
            return base.GetNewItem();
        }

        /// <summary>
        /// sets up the UIObject as a new record
        /// including default values etc
        /// </summary>
        /// <param name="dataRecord">UIObject (after creation)</param>
        protected override void OnAfterDataRecordCreated(UIActivitySlip dataRecord)
        {
            // A new record starts with no event id.
            dataRecord.EventId = null;
        }

        /// <summary>
        /// Gets the ActivitySlip
        /// </summary>
        public override IActivitySlip GetDataObject()
        {
            if (EntInfo.Id == null)
            {
                return null;
            }

            // The id is converted to an int, so a non-numeric id throws before any lookup.
            var container = Context.GetContainerObject(Convert.ToInt32(EntInfo.Id));
            if (container == null || container.ActivitySlip == null)
            {
                // A missing container or slip means the record was removed or replaced since it
                // was opened.
                throw new Framework.Exception.HuxleyUIException(UIExceptionCode.CurrentObjectNoLongerValid);
            }

            // The activity and payroll category are kept here so that OnAfterDataRecordLoaded can
            // inject them into the UI record.
            _selectedActivity = container.Activity;
            _selectedPayrollCategory = container.WagesPayrollCategory;
            return container.ActivitySlip;
        }

        /// <summary>
        /// Returns a list of multiple activity slips, specific for card
        /// </summary>
        protected override IEnumerable<IActivitySlip> GetDataObjectList()
        {
            return ObjectService.GetActivitySlipByCardId(CardID);
        }

        /// <summary>
        /// Called after the data record is loaded from the db
        /// populates non db fields in the data record
        /// </summary>
        protected override void OnAfterDataRecordLoaded(UIActivitySlip dataRecord)
        {
            base.OnAfterDataRecordLoaded(dataRecord);

            // the controller is checking whether a login activity is selected needs to be able to retrieve the activity here,
            // so inject the BO
            if (_selectedActivity != null)
            {
                dataRecord.InjectActivityBusinessObject(_selectedActivity);
            }
            if (_selectedPayrollCategory != null)
            {
                dataRecord.InjectPayrollCategoryBusinessObject(_selectedPayrollCategory);
            }
        }

        /// <summary>
        /// Gets Activity Slip service to access Activity BusinessObject Based on Activity ID
        /// </summary>
        public IEnumerable<IActivitySlip> GetActivitySlipbyId()
        {
            return ObjectService.GetActivitySlipsByActivityId(ActivityId);
        }

        /// <summary>
        /// Gets the Activity Rate
        /// </summary>
        public decimal GetActivityRate(int activityid, int cardid, int custmerid)
        {
            return Context.CreateService<IActivityService>().GetDefaultRate(activityid, cardid, custmerid);
        }

        /// <summary>
        /// Gets the list of Activity Slip validation results
        /// </summary>
        public IEnumerable<IUIValidationResult> GetValidationResults()
        {
            return DataRecord.FirstValidationResults();
        }

        #endregion Dirty properties

        #region Round Timer code
        /// <summary>
        /// Converts a timed span into billing units of PerferenceUseTimeBillAction minutes: action
        /// 1 rounds up, 2 rounds down, 3 rounds to nearest. Any other action leaves UnitCount
        /// unchanged, and an increment of 0 throws DivideByZeroException.
        /// </summary>
        public void GetRoundTimerUnits(TimeSpan ts)
        {
            int getallSeconds = 0;
            int roundedtime = DataRecord.PerferenceUseTimeBillAction;
            int timer;
            if (RoundTimerCalculatedTimeAction == 1)
            {
                timer = RoundUpToNextTimeIncrementInMinutes(ts, roundedtime);
                // Example with a 15 minute unit: 31 minutes rounds up to 45, giving 3 units.
                DataRecord.UnitCount = decimal.Round((decimal)timer / roundedtime, 2, MidpointRounding.AwayFromZero);
            }
            else if (RoundTimerCalculatedTimeAction == 2)
            {
                // TimeSpan.Minutes is always within 0 to 59, so this check always passes; seconds
                // are dropped.
                if (ts.Minutes >= 0 && ts.Minutes < 60)
                {
                    getallSeconds = ts.Minutes + (ts.Hours * 60) + (ts.Days * 24 * 60);
                }

                if (getallSeconds % roundedtime == 0)
                {
                    DataRecord.UnitCount = decimal.Round(getallSeconds / (decimal)roundedtime, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Rounds down to a whole increment, e.g. 40 minutes with a 15 minute unit
                    // gives 30, which is 2 units.
                    timer = (getallSeconds / roundedtime) * roundedtime;

                    DataRecord.UnitCount = decimal.Round((decimal)timer / roundedtime, 2, MidpointRounding.AwayFromZero);
                }
            }
            else if (RoundTimerCalculatedTimeAction == 3)
            {
                if (ts.Minutes >= 0 && ts.Minutes < 60)
                {
                    getallSeconds = ts.Minutes + (ts.Hours * 60) + (ts.Days * 24 * 60);
                }

                int roundTimer = GetRoundToNearest(roundedtime, getallSeconds);

                DataRecord.UnitCount = decimal.Round(roundTimer / (decimal)roundedtime, 2, MidpointRounding.AwayFromZero);
            }
        }

        /// <summary>
        /// Rounds totalMinutes to a multiple of roundedTime, going up when the remainder is at
        /// least half the increment. The decimal constant is 2.0, so for 15 the threshold is 7.5:
        /// 37 minutes rounds down to 30 and 38 rounds up to 45.
        /// </summary>
        private int GetRoundToNearest(int roundedTime, int totalMinutes)
        {
            decimal round = totalMinutes % roundedTime;
            decimal roundIncre = ((decimal)roundedTime / new decimal(20, 0, 00, false, 1));

            if (round >= roundIncre)
            {
                int getincrement = (totalMinutes / roundedTime) * roundedTime;
                return getincrement + roundedTime;
            }
            else
            {
                int getincrement = (totalMinutes / roundedTime) * roundedTime;
                return getincrement;
            }
        }

        /// <summary>
        /// To round up to next time increment in minutes
        /// </summary>
        /// <param name="ts"></param>
        /// <param name="timeIncrementInMinutes"></param>
        /// <returns>rounded Timer</returns>
        private static int RoundUpToNextTimeIncrementInMinutes(TimeSpan ts, int timeIncrementInMinutes)
        {
            // Only minutes, hours and seconds are counted here; whole days in the span are
            // ignored.
            int totalSeconds = ((((ts.Minutes + (ts.Hours * 60)) * 60) + ts.Seconds));
            int timeIncrementInSeconds = timeIncrementInMinutes * 60;
            int roundedTime = (totalSeconds / timeIncrementInSeconds) * timeIncrementInMinutes;

            // Any leftover second bumps the result up, e.g. 16:01 with 15 minute increments gives
            // 30.
            return totalSeconds % timeIncrementInSeconds != 0
                ? roundedTime + timeIncrementInMinutes
                : roundedTime;
        }

        /// <summary>
        /// Sets UnitCount in hours when timer rounding is on, rounding to
        /// RoundTimerCalculatedTimeIncrements minutes. An increment of 0 falls back to exact hours.
        /// Otherwise it defers to Preferences.
        /// </summary>
        public void GetTimerWithRoundTimetoIncrement(TimeSpan ts)
        {
            int getallSeconds = 0;
            // More than 30 seconds adds a minute, but only action 3 uses this total; action 2
            // recounts without it.
            if (ts.Seconds > 30)
            {
                getallSeconds = getallSeconds + 1;
            }
            if (ts.Minutes >= 0 && ts.Minutes < 60)
            {
                getallSeconds = getallSeconds + ts.Minutes + (ts.Hours * 60) + (ts.Days * 24 * 60);
            }
            if (RoundTimerCalculatedTime)
            {
                int timer;
                if (RoundTimerCalculatedTimeAction == 1)
                {
                    if (RoundTimerCalculatedTimeIncrements != 0)
                    {
                        timer = RoundUpToNextTimeIncrementInMinutes(ts, RoundTimerCalculatedTimeIncrements);
                        // Example: 50 minutes with 15 minute increments rounds up to 60, giving
                        // 1.00 hours.
                        DataRecord.UnitCount = decimal.Round(timer / 60m, 2);
                    }
                    else
                    {
                        DataRecord.UnitCount = decimal.Round((decimal)ts.TotalSeconds / 3600, 2);
                    }
                }
                else if (RoundTimerCalculatedTimeAction == 2)
                {
                    getallSeconds = 0;
                    if (ts.Minutes >= 0 && ts.Minutes < 60)
                    {
                        getallSeconds = ts.Minutes + (ts.Hours * 60) + (ts.Days * 24 * 60);
                    }

                    if (RoundTimerCalculatedTimeIncrements != 0)
                    {
                        if (getallSeconds % RoundTimerCalculatedTimeIncrements == 0)
                        {
                            DataRecord.UnitCount = decimal.Round(getallSeconds / 60m, 2);
                        }
                        else
                        {
                            timer = (getallSeconds / RoundTimerCalculatedTimeIncrements) *
                                     RoundTimerCalculatedTimeIncrements;

                            DataRecord.UnitCount = decimal.Round(timer / 60m, 2);
                        }

                    }
                    else
                    {
                        DataRecord.UnitCount = decimal.Round((decimal)ts.TotalSeconds / 3600, 2);
                    }
                }
                else if (RoundTimerCalculatedTimeAction == 3)
                {
                    if (RoundTimerCalculatedTimeIncrements != 0)
                    {
                        int roundTimer = GetRoundToNearest(RoundTimerCalculatedTimeIncrements, getallSeconds);

                        DataRecord.UnitCount = decimal.Round(roundTimer / 60m, 2);
                    }
                    else
                    {
                        DataRecord.UnitCount = decimal.Round((decimal)ts.TotalSeconds / 3600, 2);
                    }
                }
            }
            else
            {
                if (UsebillingUnitForActivityslip)
                {
                    Preferences(ts, true);
                }
                else
                {
                    Preferences(ts, false);
                }
            }
        }


        /// <summary>
        /// Gets the Preferences
        /// </summary>
        public void Preferences(TimeSpan ts, bool roundTime)
        {
            // Unlike the timer rounding path, this one has no guard against a zero or negative
            // unit length.
            int roundedTime = DataRecord.PerferenceUseTimeBillAction;

            int getallSeconds = 0;
            if (ts.Minutes >= 0)
            {
                getallSeconds = ts.Minutes + (ts.Hours * 60) + (ts.Days * 24 * 60);
            }
            if (roundTime)
            {
                if (roundedTime >= 1)
                {
                    decimal RemainingHours;
                    // A whole number of units plus extra seconds counts as one more unit, e.g.
                    // 30:10 with 15 minute units gives 3.
                    if (getallSeconds % roundedTime == 0 && ts.Seconds > 0)
                    {
                        RemainingHours = (getallSeconds / roundedTime) + 1;
                    }
                    else
                    {
                        RemainingHours = (decimal)getallSeconds / roundedTime;
                    }
                    // Any part unit is rounded up, e.g. 31 minutes with 15 minute units gives 2.07
                    // and becomes 3.
                    RemainingHours = Math.Ceiling(RemainingHours);
                    DataRecord.UnitCount = RemainingHours;
                }
            }
            else
            {
                // Without unit rounding the count is hours to 2 places, e.g. 1:30:30 gives
                // 91.5/60, which rounds to 1.53.
                decimal result = (getallSeconds + ((decimal)ts.Seconds / 60)) / 60;
                DataRecord.UnitCount = (Math.Round(result, 2));
            }
        }
        #endregion
    }
}
