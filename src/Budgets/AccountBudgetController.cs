/*
 * Builds and caches budget grids for balance-sheet or profit-and-loss accounts, one list per
 * financial-year and account-type pair. GetDataObjectList loads the accounts for the chosen year.
 * OnAfterDataListLoaded attaches monthly budgets, sums each header account from its direct
 * children, and stores the list in _cache. The setters change the filter fields and then reuse a
 * cached list or trigger a reload. Edits kept in every cached list stay in memory until SaveBudget
 * writes them out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.Collaboration.Interfaces;
using VALNEVIK.Huxley.Core.Extensions;
using VALNEVIK.Huxley.Domain.LLBLGen.Entities.EntityClasses;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Framework.UIServices.Entities;
using VALNEVIK.Huxley.UI.Model.Components.Budget;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Converters.Entities;
using VALNEVIK.Huxley.UI.Model.Converters.Entities.Base;
using VALNEVIK.Huxley.UI.Model.Entities.Common;
using VALNEVIK.Huxley.UI.Model.Facades.Budgets;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Utilities.EnumText;

namespace VALNEVIK.Huxley.UI.Controllers.Budgets
{
    /// <summary>
    /// This is the  AccountBudgetController
    /// </summary>
    public class AccountBudgetController : BaseControllerBusinessObject<IPresentationAccountsService, 
        IAccountsSummary, IAccountsSummary, UIAccountBudgetList, UIAccountBudget>
    {

        #region Overridden Methods

        protected override IEnumerable<IAccountsSummary> GetDataObjectList()
        {
            // The variable holds the start of the current financial year, not today's date.
            DateTime utcToday = Context.AccountingProperties.StartOfFinancialYear;
            // The next financial year is the same start date moved on one year.
            DateTime finYearUtc = _finYear == BudgetFinancialYear.Current ? utcToday : utcToday.AddYears(1);
            // The range ends the day before the following year's start. For example, a 2023-04-01
            // start gives 2024-03-31, so the container is asked for 2023/4 to 2024/3.
            DateTime toDateUtc = finYearUtc.AddYears(1).AddDays(-1);
            // Only the two supported account types load data. Any other value of _accType throws,
            // so the filter must be set before a load.
            switch (_accType)
            {
                case SystemAccountType.ProfitAndLoss:

                    return Context.GetProfitAndLossContainer(finYearUtc.Year, finYearUtc.Month, toDateUtc.Year, toDateUtc.Month).Accounts.OrderBy(a => a.AcctType).ThenBy(a => a.Identifier);
                case SystemAccountType.BalanceSheet:

                    return Context.GetBalanceSheetContainer(finYearUtc.Year, finYearUtc.Month, toDateUtc.Year, toDateUtc.Month).Accounts.OrderBy(a => a.AcctType).ThenBy(a => a.Identifier);
                default:

                    throw new ArgumentException("Only Balance Sheet and Profit And Loss accounts supported.");
            }
        }

        /// <summary>
        /// Each new list gets its budgets attached here and is then cached under the current
        /// year/type key.
        /// </summary>
        protected override void OnAfterDataListLoaded(UIAccountBudgetList list)
        {
            // The fiscal year number passed to SetBudget and SetHeaderBudget, raised by one when
            // the next year is selected.
            int currentFiscalPeriod = Context.AccountingProperties.CurrentFiscalYear;
            if (_finYear == BudgetFinancialYear.Next)
            {
                currentFiscalPeriod++;
            }

            // Assign Budget to each account
            IEnumerable<IAccountBudget> accountBudgets = Context.GetContainerObject().AccountBudgets;
            // Leaf accounts are filled first, so they already have budgets when the header loop
            // below runs.
            foreach (var uiAccountBudget in list.Where(a => !a.IsHeaderAccount))
            {
                UIAccountBudget uiAccountBudgetLocal = uiAccountBudget;
                // Budget rows are matched by account id and ordered by year, then month, so they
                // run in calendar order. The lambda runs at once through ToArray.
                var budget = accountBudgets.Where(a => a.AccountId == uiAccountBudgetLocal.BusinessObject.Id).OrderBy(t => t.Year).ThenBy(t => t.Month).ToArray();
                uiAccountBudget.SetBudget(budget, list, currentFiscalPeriod);
            }

            // Assign Budget for Header Account based on sum total of sub accounts
            foreach (var uiAccountBudget in list.Where(a => a.IsHeaderAccount))
            {
                int parentHeaderAccountId = uiAccountBudget.Id;
                // Only direct children count here, meaning rows whose ParentId equals the header's
                // Id.
                var uiAccountBudgetList = list.Where(a => a.BusinessObject.ParentId == parentHeaderAccountId).ToList();
                uiAccountBudget.SetHeaderBudget(uiAccountBudgetList, list, currentFiscalPeriod);
            }

            // cache the data for next time
            if (_cache.ContainsKey(_finYear.ToString() + _accType))
                _cache[_finYear.ToString() + _accType] = list;
            else
                _cache.Add(_finYear.ToString() + _accType, list);

        }


        #endregion

        #region Private Methods

        /// <summary>
        ///     Refresh the list after a data setup change - uses the cache where possible
        /// </summary>
        private void ResetList()
        {
            // A cached list keeps unsaved edits for that year/type pair, so switching back shows
            // the edits instead of reloaded data.
            var cachedList = GetCacheList();
            if (cachedList == null){
                ResetData(); // No data in cache - so reload
            } else {

                InvokeInjectDataList(cachedList);
            }
        }

        private UIAccountBudgetList GetCacheList()
        {
            // The key joins the enum names of year and type, for example "Current" and
            // "BalanceSheet". It returns null when that pair has not been loaded yet.
            return _cache.ContainsKey(_finYear.ToString() + _accType) ? _cache[_finYear.ToString() + _accType] : null;
        }



        #endregion

        #region Public API

        

        public void SetFinancialYear(BudgetFinancialYear year)
        {
            // The field must be set before ResetList, because the cache key and the data query
            // both read it.
            _finYear = year;
            ResetList();
        }

        public void SetSystemAccountType(SystemAccountType accType)
        {
            _accType = accType;
            ResetList();
        }

        /// <summary>
        /// Setting both fields before one ResetList avoids a reload for an in-between combination.
        /// </summary>
        public void SetFilter(BudgetFinancialYear year, SystemAccountType type)
        {
            _finYear = year;
            _accType = type;
            ResetList();
        }

        public string GetCurrentFinancialYear(BudgetFinancialYear finYear)
        {
            // It returns an empty string when there are no company settings. Otherwise it returns
            // the fiscal year number, or that number plus one for the next year.
            if (CompanySettings != null)
            {
                if (finYear == BudgetFinancialYear.Current)
                {
                    return (Context.AccountingProperties.CurrentFiscalYear).ToString();
                }
                return (Context.AccountingProperties.CurrentFiscalYear + 1).ToString();
            }
            return "";
        }

        public int GetCompanyStartMonth()
        {
            // Without company settings it falls back to month 1.
            if (CompanySettings != null)
                return Context.AccountingProperties.StartOfFinancialYear.Month;
            else
                return (1);
        }

        public BudgetFinancialYear GetSelectedFinancialYear(object storedValue)
        {
            // A null stored value defaults to the current year. Any other value is unboxed as the
            // enum.
            return storedValue == null ? BudgetFinancialYear.Current : (BudgetFinancialYear) storedValue;
        }

        public SystemAccountType GetSelectedBudgetSystemAccount(object storedValue)
        {
            return storedValue == null ? SystemAccountType.BalanceSheet : (SystemAccountType) storedValue;
        }

        public void SaveBudget()
        {
            // It saves across all cached lists, not just the visible one, so edits made under
            // other year/type filters are written too. Header rows are skipped, and each changed
            // leaf account sends one Update call with its dirty rows.
            foreach (var budgets in _cache.Values.SelectMany(uiAccountBudgetList => uiAccountBudgetList.Where(a => !a.IsHeaderAccount && a.UpdateRequired)))
            {
                AccountBudgetService.Update(budgets.GetDirtyAccountBudgets().ToList());
            }
        }

        public Boolean IsGridDirty()
        {
            // It uses the same filter as SaveBudget, so it is true exactly when SaveBudget would
            // send at least one update.
            return _cache.Values.SelectMany(uiAccountBudgetList => uiAccountBudgetList.Where(a => !a.IsHeaderAccount && a.UpdateRequired)).Any();
        }

        private IAccountRegisterService AccountRegisterService
        {
            get
            {
                // The getter calls CreateService on every read, so each use gets the result of a
                // new call.
                return ((UIContext)Context).CreateService<IAccountRegisterService>(false);
            }
        }

        private IAccountBudgetService AccountBudgetService
        {
            get
            {
                return ((UIContext)Context).CreateService<IAccountBudgetService>(false);
            }
        }

        /// <summary>
        /// It replaces the budget's twelve periods with the prior financial year's register values.
        /// A null budget does nothing.
        /// </summary>
        public void UpdateWithPriorYearActuals(UIAccountBudget accountBudget)
        {

            if (accountBudget != null)
            {
                //account budget + register services to last financial year
                var yearEndDateTime =
                    new DateTime(accountBudget.FinancialYear - 1, ((UIContext)Context).AccountingProperties.LastFiscalMonth, 1,
                        0, 0, 0, DateTimeKind.Unspecified).AddMonths(-11);

                for (var i = 1; i <= 12; i++)
                {
                    // Period i maps to the month i-1 after that start. In the example, periods 1
                    // to 12 cover 2022-04 to 2023-03.
                    var curMonthFromPeriodEnd = yearEndDateTime.AddMonths(i-1); 
                    var key = new AccountRegisterKey((int) accountBudget.Id, curMonthFromPeriodEnd.Year, curMonthFromPeriodEnd.Month);
                    
                    var uiAccountRegister = AccountRegisterService.GetItemByKey(key);
                    // A missing register row throws BT225. Periods set before it keep their new
                    // values.
                    if (uiAccountRegister == null)
                        throw new HuxleyUIException(UIExceptionCode.BT225);
                    
                    accountBudget.SetPeriod(i, uiAccountRegister.Register.Value.Value);
                }
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// The cache holds one list per year/type key. The lists live as long as the controller and
        /// are never removed.
        /// </summary>
        private readonly Dictionary<String, UIAccountBudgetList> _cache = new Dictionary<String, UIAccountBudgetList>();

        private BudgetFinancialYear _finYear;
        private SystemAccountType _accType;
        
        #endregion

        #region Constructors

        public AccountBudgetController()
        {
        }

        
     

        /// <summary>
        /// This hides the base Context with the budget-specific type. The cast fails if the base
        /// context is of another type.
        /// </summary>
        public new AccountBudgetContext  Context
        {
            get { return (AccountBudgetContext)base.Context; }
        }

        #endregion


    }
}
