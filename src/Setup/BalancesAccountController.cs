/*
 * Supplies the account list for entering opening balances and packs edited accounts for saving.
 * GetDataObjectList asks the balances context for a container, passing whether the conversion
 * month opens the fiscal year. From that container it drops header accounts and the two accounts
 * set as the historical and current-earnings defaults. On save, SetContainerWithObjectsToProcess
 * copies the dirty, saveable UIAccount rows from DataList into that container and gathers their
 * local validation results. GetHistoricalAccountText resolves the historical default account to
 * its display name through the presentation lookup service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Common;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.API.Entities.Lookups;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.API.Model;
using VALNEVIK.Huxley.UI.Model.Facades.Cards;
using VALNEVIK.Huxley.Library;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Recipes;

using VALNEVIK.Huxley.UI.Controllers;

namespace VALNEVIK.Huxley.UI.Controllers.Setup {
	public class BalancesAccountController:VALNEVIK.Huxley.UI.Controllers.Base.BaseControllerRootEntity<VALNEVIK.Huxley.API.Services.Entities.IAccountService, VALNEVIK.Huxley.API.Entities.IAccount, UIAccountList,UIAccount>
	{
		/// <summary>
		/// Returns the base context when it already implements IBalancesAccountContext. Otherwise
		/// it wraps the base context in a new BalancesAccountContext, and does so again on every
		/// read.
		/// </summary>
		public VALNEVIK.Huxley.UI.Model.Context.IBalancesAccountContext Context  {
			get{
					if(base.Context is VALNEVIK.Huxley.UI.Model.Context.IBalancesAccountContext)
						return base.Context as VALNEVIK.Huxley.UI.Model.Context.IBalancesAccountContext;
					else
						return new VALNEVIK.Huxley.UI.Model.Context.BalancesAccountContext(base.Context );			
				}
		}

		#region Implementation of abstract members
		
		protected override System.Collections.Generic.IEnumerable<VALNEVIK.Huxley.API.Entities.IAccount> GetDataObjectList() {
			// The container depends on whether the conversion month is the first fiscal month, so
			// that check runs before any accounts are read.
			IBalancesAccountContainer container = this.Context.GetBalancesAccountContainer(ConversionMonthIsTheStartMonthOfFinancialYear());
			IUIDefaultAccount historicalAccount = GetHistoricalAccount();
			IUIDefaultAccount currentEarningsAccount = GetCurrentEarningsAccount();

			// The ?. lets a missing default account compare without throwing. Results sort by
			// AccountType, then by Identifier within each type.
			return container.Accounts.Where(a => !a.IsHeader && a.Id != historicalAccount?.AccountId && a.Id != currentEarningsAccount?.AccountId).OrderBy(a => a.AccountType).ThenBy(a => a.Identifier);
		}

        #endregion
		
        public DateTime GetPeriodOpenDate()
        {
            return this.Context.AccountingProperties.ConvertDate;
        }

        /// <summary>
        /// Checks if convert month is the beginning of the start of the financial year
        /// </summary>
        /// <returns>True if convert month is the first month of the fiscal year, False otherwise</returns>
        public bool ConversionMonthIsTheStartMonthOfFinancialYear()        
        {   DateTime dateConvert = Context.AccountingProperties.ConvertDate;
            int convertMonth = dateConvert.Month;
            int firstFiscalYearMonth;
            // Adding 1 to 12 would give 13, which no DateTime.Month can equal, so the year wrap is
            // handled here by hand.
            if (this.Context.AccountingProperties.LastFiscalMonth == 12) firstFiscalYearMonth = 1; //Special condition when LastFiscalMonth=12 since FirstFiscalMonth=13
            else firstFiscalYearMonth = this.Context.AccountingProperties.LastFiscalMonth + 1;

            if (firstFiscalYearMonth == convertMonth) return true;                       
            return false;
        }
		
		public string GetHistoricalAccountText() {
			IUIDefaultAccount historicalAccount = GetHistoricalAccount();
			if (historicalAccount != null) {
				if (historicalAccount.AccountId.HasValue) {
				   // Only the account id is held on the default-account setting, so the name comes
				   // from a separate lookup call.
				   var entity = Context.CreateService<VALNEVIK.Huxley.Presentation.API.IPresentationLookupService>().GetAccountLookupById(historicalAccount.AccountId.Value);

				   var lookupUI = this.ConstructUIModel<VALNEVIK.Huxley.Presentation.API.PresentationEntities.IAccountLookup, UIAccountLookup>(entity);

				   // The UI model is set up before AccountName is read. An empty string comes back
				   // when no historical default exists or it has no AccountId.
				   this.SetupUIModel(lookupUI);

				   return lookupUI.AccountName;
				}
			}
			return string.Empty;
		}

		private IUIDefaultAccount GetHistoricalAccount() {
			// FirstOrDefault returns null when no default of this setting type is configured, and
			// callers handle that null.
			IUIDefaultAccount retAccount = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.HistoricalAccount);
			if (retAccount != null) return retAccount;
			return null;
		}

		private IUIDefaultAccount GetCurrentEarningsAccount()
        {
			IUIDefaultAccount retAccount = Context.DefaultAccounts.FirstOrDefault(a => a.SettingType == DefaultAccountSettingType.CurrentEarnings);
			if (retAccount != null) return retAccount;
			return null;
		}		

		protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results) {
			base.SetContainerWithObjectsToProcess(container, results);
			// Containers of other types only get the base handling.
			if (!(container is IBalancesAccountContainer account)) {
				return;
			}
			// An Accounts list that is already set is left as it is, so accounts are never added
			// to the same container twice.
			if (account.Accounts != null) {
				return;
			}

			account.Accounts = new List<IAccount>();
			// Only dirty UIAccount rows that report CanPerformSave reach the container. Rows with
			// no edits, or edits that cannot be saved, are skipped.
			foreach (var e in DataList.OfType<VALNEVIK.Huxley.UI.Model.Facades.Accounts.UIAccount>().Where(t => t.IsDirty)) {
				if (e.CanPerformSave) {
					account.Accounts.Add(e.BusinessObject);
					// Local validation results go into the caller's results list, which the save
					// step can then check.
					if (e.BusinessObject is IUIValidatableLocal businessObject) {
						results.AddRange(businessObject.ValidationResultsLocal());
					}
				}
			}
		}
	}
}
