/*
 * Builds a two-financial-year view of one account's monthly registers, hands it to a manager
 * chosen by account type, and writes changed registers back to the container on save. Registers
 * read from the container are wrapped as storages and matched to each month of the window. After
 * each last fiscal month a period 13 entry is inserted that holds that year's summed totals. The
 * manager's UIRegisters are then paired by period for AccountRegistersFlat. The manager, the flat
 * list and the financial dates are cached on first read, and Account must be set before
 * AccountRegisters is first read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.AccountRegisters;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Interfaces;
using VALNEVIK.Huxley.Utilities;

namespace VALNEVIK.Huxley.UI.Controllers.AccountRegisters
{
    /// <summary> A controller for reading and updating account registers. </summary>
    public class AccountRegistersController : BaseControllerBusinessObject<IAccountRegisterService, IAccountRegister, IUIAccountRegisterStorage>
    {
        /// <summary>
        /// Twelve months plus the period 13 total that is inserted after each last fiscal month;
        /// FlattenUIRegisters splits the register list on this size.
        /// </summary>
        private const int PeriodsInYear = 13;

        /// <summary>
        /// Built on the first read of AccountRegisters; SetOpeningBalance calls it directly, so
        /// AccountRegisters must have been read before that call.
        /// </summary>
        private IAccountRegistersManager _manager;
        /// <summary>
        /// Filled on the first read of AccountRegistersFlat; nothing in this class clears it
        /// afterwards.
        /// </summary>
        private IEnumerable<UIAccountRegisterFlat> _accountRegistersFlat;

        // Preloaded / cached values
        private DateTime? _startOfCurrentFinancialYear;
        private DateTime? _convertDate;
        private DateTime? _lastRolloverDate;
        /// <summary>
        /// A separate flag is needed because null is a valid loaded LastRolloverDate and so cannot
        /// mean "not loaded yet".
        /// </summary>
        private bool _isLastRolloverDateLoaded;

        #region Properties

        /// <summary> The Huxley context.</summary>
        public new AccountContext Context
        {
            get { return (AccountContext)base.Context; }
        }

        /// <summary> The account registers.</summary>
        public IEnumerable<UIAccountRegister> AccountRegisters
        {
            get
            {
                // Construction branches on Account's type, so Account must be set before this
                // first read.
                if (_manager == null)
                {
                    _manager = ConstructAccountRegistersManager();
                }
                return _manager.UIRegisters;
            }
        }

        /// <summary> Account the registers are for. </summary>
        public UIAccount Account { get; set; }

        /// <summary> The account registers as flat registers (one line per month and includes activity and adjustment columns).</summary>
        public IEnumerable<UIAccountRegisterFlat> AccountRegistersFlat
        {
            get { return _accountRegistersFlat ?? (_accountRegistersFlat = FlattenUIRegisters(AccountRegisters.ToList())); }
        }

        /// <summary> Set the opening balance for this account and update the manager accordingly. </summary>
        public void SetOpeningBalance(decimal openingBalance)
        {
            _manager.SetOpeningBalance(openingBalance);
        }

        public void SetOpeningBalanceForeign(decimal openingBalanceForeign)
        {
        }

        #endregion Properties

        #region Construction

        private IAccountRegistersManager ConstructAccountRegistersManager()
        {
            var accountRegisters = new List<IUIAccountRegisterStorage>();
            var startOfRollingWindow = Context.AccountingProperties.StartOfFinancialYear.AddYears(-1);
            // The window spans the previous and current financial years; for example, a start of 1
            // July 2024 gives a window from 1 July 2023 to 30 June 2025.
            var endOfRollingWindow = startOfRollingWindow.AddYears(2).AddDays(-1);

            var beforeContainer = startOfRollingWindow;
            // A new account uses id 0, so its keys only match storages whose AccountId is 0.
            var accountId = EntInfo.Mode == EditMode.Edit ? (int)EntInfo.Id : 0;
            var lastFiscalMonth = Context.AccountingProperties.LastFiscalMonth;

            // Returns null when there is no container, in which case an empty set is used.
            var storages = CreateStorages() ?? new Dictionary<IUIAccountRegisterStorage, int>();

            // The date only moves forward, so the lower bound always holds and the loop ends once
            // the date passes the window end; a start on day 1 gives 24 months.
            while (beforeContainer.CompareTo(startOfRollingWindow) >= 0 && beforeContainer.CompareTo(endOfRollingWindow) <= 0)
            {
                var key = new AccountRegisterKey(accountId, beforeContainer.Year, beforeContainer.Month);
                // Matches on the storage's account and year and on the month held as the
                // dictionary value; with no match, null is added so that month still keeps its
                // slot.
                var current = storages.Where(c => (c.Key.AccountId == key.AccountId && c.Key.Year == key.Year && c.Value == key.Month)).Select(c => c.Key).FirstOrDefault();
                accountRegisters.Add(current);

                if (beforeContainer.Month == lastFiscalMonth)
                {
                    // The total is built from the entries already added; in the example the order
                    // is Jul 2023 to Jun 2024, P13, Jul 2024 to Jun 2025, P13, which is 26
                    // entries.
                    accountRegisters.Add(CreateStoragePeriod13(key.AccountId, key.Year, key.Month, accountRegisters));
                }

                beforeContainer = beforeContainer.AddMonths(1);
            }

            IAccountRegistersManager manager;

            if (Account.IsBalanceSheetAccount)
            {
                var rolloverDate = StartOfLastFinancialYear.AddMonths(-1);
                var preConvertUnlistedValue = Context.GetContainerObject().PreConvertUnlistedValue ?? 0;
                // The post-convert value counts only when ConvertDate is on or before one month
                // before the start of last year; with that start at 1 July 2023 the limit is 1
                // June 2023, so a convert date of 1 May 2023 includes it and 1 August 2023 gives
                // 0.
                var postConvertUnlistedValue = ConvertDate <= rolloverDate ? Context.GetContainerObject().PostConvertUnlistedValue ?? 0 : 0;
                manager = new UIAccountRegistersBalanceSheetManager(Context, accountRegisters, preConvertUnlistedValue, Account.OpeningBalance, postConvertUnlistedValue);
            }
            else if (Account.IsProfitAndLossAccount)
            {
                // Passes 0 as the third argument, where the balance sheet branch passes the
                // pre-convert unlisted value.
                manager = new UIAccountRegistersProfitAndLossManager(Context, accountRegisters, 0, Account.OpeningBalance);
            }
            else
            {
                // An account of neither kind makes the first read of AccountRegisters throw.
                throw new NotSupportedException("Only Profit and Loss / Balance Sheet accounts supported.");
            }
            return manager;
        }

        #endregion Construction

        #region Helper Methods

        /// <summary> Flatten the uiRegisters (13 'incoming' registers plus 13 'outgoing' registers) into a list with 13 items.</summary>
        private static IEnumerable<UIAccountRegisterFlat> FlattenUIRegisters(IList<UIAccountRegister> uiRegisters)
        {
            // The loop below reads indexes up to 25, so it needs at least two years of entries,
            // not only a multiple of 13.
            if ((uiRegisters.Count % PeriodsInYear) != 0)
            {
                throw new ArgumentException("uiRegisters Must have " + PeriodsInYear + " registers for each financial year.");
            }

            var flatRegisters = new List<UIAccountRegisterFlat>();

            for (int i = 0; i < PeriodsInYear; i++)
            {
                // Pairs each period of the first year with the same period of the second year; for
                // example, index 0 (July 2023) goes with 13 (July 2024), and 12 goes with 25,
                // which are the two period 13 totals.
                flatRegisters.Add(new UIAccountRegisterFlat(uiRegisters[i], uiRegisters[i + PeriodsInYear]));
            }
            return flatRegisters;
        }

        /// <summary> Create a dictionary containg all the storage objects for this controller with their corresponding month. </summary>
        private Dictionary<IUIAccountRegisterStorage, int> CreateStorages()
        {
            var accountRegisters = new Dictionary<IUIAccountRegisterStorage, int>();

            var container = Context.GetContainerObject();
            if (container == null)
            {
                // The caller replaces null with an empty set, so each month of the window then
                // gets a null entry.
                return null;
            }

            foreach (var r in container.AccountRegisters)
            {
                var storage = CreateBusinessObjectBasedStorage(r);
                // Each key is a new storage instance, so Add never meets a duplicate key; the
                // register's month is kept as the value for the month lookup.
                accountRegisters.Add(storage, r.Month);
            }

            return accountRegisters;
        }

        private static IUIAccountRegisterStorage CreateStoragePeriod13(int accountId, int yearEndOfFy, int monthEndOfFy, IEnumerable<IUIAccountRegisterStorage> registers)
        {
            var endOfPeriod = DateUtility.GetMonthEndDay(yearEndOfFy, monthEndOfFy);
            // If the month end for year 2024 and month 6 is 30 June 2024, the range starts on 1
            // July 2023.
            var startOfPeriod = endOfPeriod.AddYears(-1).AddDays(1);

            // Existing period 13 entries are skipped so an earlier year-end total is not counted
            // again. Null entries are skipped.
            var period = registers.Where(t => t != null && t.GetType() != typeof(UIAccountRegisterPeriod13Storage) && IsWithinDateRange(startOfPeriod, endOfPeriod, t.Year, (int)t.Month, 1));

            // Entries without a business object add nothing to the sums, and a year with no
            // matching entries gives 0 activity and 0 adjustment.
            decimal activity = period.Where(t => t.BusinessObject != null).Sum(t => t.BusinessObject.Register13Period.Activity.Value);
            decimal adjustment = period.Where(t => t.BusinessObject != null).Sum(t => t.BusinessObject.Register13Period.Adjustment.Value);

            return CreatePeriod13Storage(accountId, yearEndOfFy, activity, adjustment);
        }

        private static bool IsWithinDateRange(IComparable<DateTime> from, IComparable<DateTime> to, int yearTested, int monthTested, int dayTested)
        {
            // Tests day 1 of the register's month, and both bounds are inclusive.
            var dateTested = new DateTime(yearTested, monthTested, dayTested);
            return dateTested.CompareTo(from) >= 0 && dateTested.CompareTo(to) <= 0;
        }

        private static UIAccountRegisterBusinessObjectBasedStorage CreateBusinessObjectBasedStorage(IAccountRegister bo)
        {
            return new UIAccountRegisterBusinessObjectBasedStorage(bo);
        }

        private static UIAccountRegisterPeriod13Storage CreatePeriod13Storage(int accountId, int year, decimal activity, decimal adjustment)
        {
            return new UIAccountRegisterPeriod13Storage(accountId, year, activity, adjustment);
        }
        #endregion Helper Methods

        #region Container save methods
        protected DateTime StartOfCurrentFinancialYear
        {
            // Read from AccountingProperties once and reused on every later read.
            get { return _startOfCurrentFinancialYear ?? (_startOfCurrentFinancialYear = Context.AccountingProperties.StartOfFinancialYear).Value; }
        }

        protected DateTime EndOfCurrentFinancialYear
        {
            get
            {
                var newDate = StartOfCurrentFinancialYear;
                newDate = newDate.AddYears(1);
                // A start of 1 July 2024 gives 30 June 2025 at the end of that day.
                return DateUtility.GetEndOfDay(newDate.AddDays(-1));
            }
        }

        protected DateTime StartOfLastFinancialYear
        {
            get { return StartOfCurrentFinancialYear.AddYears(-1); }
        }

        protected DateTime EndOfLastFinancialYear
        {
            get
            {
                var newDate = StartOfLastFinancialYear;
                newDate = newDate.AddYears(1);
                // The same calculation one year earlier: a current start of 1 July 2024 gives 30
                // June 2024 at the end of that day.
                return DateUtility.GetEndOfDay(newDate.AddDays(-1));
            }
        }

        protected DateTime ConvertDate
        {
            // Read from AccountingProperties once and reused on every later read.
            get { return _convertDate ?? (_convertDate = Context.AccountingProperties.ConvertDate).Value; }
        }

        protected DateTime? LastRolloverDate
        {
            get
            {
                if (_isLastRolloverDateLoaded == false)
                {
                    _lastRolloverDate = Context.AccountingProperties.LastRolloverDate;
                    _isLastRolloverDateLoaded = true;
                }
                return _lastRolloverDate;
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var accountContainer = container as IAccountContainer;
            if (accountContainer == null)
            {
                return;
            }

            // Registers that something has already assigned to the container are left as they are.
            if (accountContainer.AccountRegisters != null)
            {
                return;
            }

            // Period 13 entries are left out because they hold summed totals and do not come from
            // a container register; this query is deferred and runs again on each of the two uses
            // below.
            var registers = AccountRegisters.Where(l => l.IsDirty && !l.IsPeriod13).Select(t => t.Storage);
            accountContainer.AccountRegisters = registers.Select(x => x.BusinessObject).ToList();

            // Local validation results of the sent storages are added to the results list.
            foreach (var validatableLocal in registers.OfType<IUIValidatableLocal>())
            {
                results.AddRange(validatableLocal.ValidationResultsLocal());
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();

            // Clears the dirty flag on the same set that was sent, so a later save does not send
            // those registers again.
            foreach (var flatregister in AccountRegisters.Where(l => l.IsDirty && !l.IsPeriod13).Select(t => t.Storage))
            {
                flatregister.ResetIsDirty();
            }
        }

        #endregion Container save methods
    }
}
