/*
 * Loads account summaries, ordered by type, for the setup assistant's account step, and works out
 * whether their opening balances are in balance. After each load, OnAfterDataListLoaded drops the
 * cached OpeningList and puts backed-up balances back onto rows by account id. OpeningList filters
 * the rows depending on whether the financial year starts in the conversion month, and
 * GetTypeTotal and OpeningBalanceDiff sum that filtered list. SetContainerWithObjectsToProcess
 * copies the edited balances into the container once per batch, and CallServiceDelete deletes an
 * account after the user confirms any warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Core.Validation;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.Container.Core;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant;
using VALNEVIK.Huxley.API.Entities;

namespace VALNEVIK.Huxley.UI.Controllers.EasySetupAssistants
{
    public class ESAAccountsController : BaseControllerBusinessObject<
        IPresentationAccountsService, IAccountWizardSummary, UIAccountWizardSummary>
    {
        AccountType _AccountType;

        public ESAAccountsController()
        {
            LoadDataOnBackgroundWorker = true;
        }

        public new ESAAccountsContext Context
        {
            get
            {
                // When the base context is not an ESAAccountsContext, a new wrapper is built on
                // every read, so state set on one returned instance is not seen through the next.
                return base.Context as ESAAccountsContext ?? new ESAAccountsContext(base.Context);
            }
        }

        public AccountType AccountType
        {
            get
            {
                return _AccountType;
            }
            set
            {
                _AccountType = value;
            }
        }

        protected override IEnumerable<IAccountWizardSummary> GetDataObjectList()
        {
            // Both branches send the same AccountType to the service. Only when it is the enum's
            // zero value are rows of equal AcctType also ordered by Identifier; otherwise they
            // keep the service's order, because OrderBy is stable.
            var result = AccountType != 0 
                ? ObjectService.GetAccountWizardSummary(AccountType)
                    .OrderBy(a => a.AcctType) 
                : ObjectService.GetAccountWizardSummary(AccountType)
                    .OrderBy(a => a.AcctType).ThenBy(a=>a.Identifier);
            return result.Cast<IAccountWizardSummary>().ToList();
        }
        /// <summary>
        /// Holds one account's id and opening balance so the balance can be put back onto the
        /// matching row after a reload.
        /// </summary>
        class BackupDataObject
        {
            public int Id { get; set; }
            public decimal CurrentYearOpeningBalance { get; set; }
        }
        List<BackupDataObject> backupList;
        
        /// <summary>
        /// The cache is cleared first so OpeningList is rebuilt from the new rows. Each backed-up
        /// balance then goes to the DataList row with the same Id, and rows that are gone are
        /// skipped. The backup is then discarded, so it is applied only once.
        /// </summary>
        protected override void OnAfterDataListLoaded(
            VALNEVIK.Huxley.UI.Model.Facades.Base.UIModelList<VALNEVIK.Huxley.UI.Model.Facades.EasySetupAssistant.UIAccountWizardSummary, 
            VALNEVIK.Huxley.Presentation.API.PresentationEntities.IAccountWizardSummary> list)
        {
            if (_openingList != null)
            {
                _openingList = null;
            }

            if (backupList != null)
            {
                if (backupList.Count > 0)
                {
                    foreach (BackupDataObject old in backupList)
                    {
                        UIAccountWizardSummary item = DataList.Where(x => x.Id == old.Id).FirstOrDefault();
                        if (item != null)
                        {
                            item.CurrentYearOpeningBalance = old.CurrentYearOpeningBalance;
                        }
                    }
                    backupList.Clear();
                }

                backupList = null;
            }
        }

        /// <summary>
        /// Get the list of items whose opening balance has changed
        /// </summary>
        /// <returns></returns>
        private List<UIAccountWizardSummary> GetChangedList()
        {
            return DataList
                .Where(x => x.isOpeningBalanceChanged).ToList();
        }

        protected override void SetContainerWithObjectsToProcess(
            IObjectContainer container, 
            System.Collections.Generic.List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            IESAAccountsContainer service = container as IESAAccountsContainer;
            if (service == null)
                return;

            //No need to waste effort in rebuild for the second time for same batch operation
            if (service.AccountBalance != null)
                return;

            // Keyed by account id, and Add throws if two changed rows share an id. With no changed
            // rows the dictionary is empty but not null, so later calls in the batch still skip
            // the rebuild.
            service.AccountBalance = new Dictionary<int, decimal>();

            foreach (UIAccountWizardSummary uiModel in GetChangedList())
            {
                service.AccountBalance.Add(uiModel.Id, uiModel.CurrentYearOpeningBalance);
            }
        }

        /// <summary>
        /// Ignores anything that is not a UIAccountWizardSummary. If the first DeleteItem returns
        /// false, its results go to OnDeleteWarningsRaised. The one-argument DeleteItem runs only
        /// when a handler sets Proceed; otherwise the delete is aborted with DeleteObjectAbortted.
        /// </summary>
        protected override void CallServiceDelete(IUIObject objectToDelete)
        {
            var item = objectToDelete as UIAccountWizardSummary;
            if (item != null)
            {
                try
                {
                    var service = Context.CreateService<IAccountContainerService>(false);
                    IEnumerable<IValidationResult> results;
                    if (!service.DeleteItem(item.Id, out results))
                    {
                        var eventArgs = new WarningsConfirmationEventArgs(results);
                        OnDeleteWarningsRaised(eventArgs);
                        if (eventArgs.Proceed)
                        {
                            service.DeleteItem(item.Id);
                        }
                        else
                        {
                            throw new HuxleyUIException(API.Enums.UIExceptionCode.DeleteObjectAbortted);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Validation failures are rethrown as UI validation exceptions and UI exceptions
                    // such as the abort are rethrown as is; any other exception ends here and the
                    // delete call returns normally.
                    if (e is HuxleyUIException)
                        throw;
                    var validationException = e as HuxleyValidationException;
                    if (validationException != null)
                    {
                        bool isCaughtByForm;
                        // The isCaughtByForm output is not used here.
                        throw new HuxleyUIValidationException(
                            ProcessValidationException(validationException, out isCaughtByForm));
                    }
                }
            }
        }
        private List<UIAccountWizardSummary> _openingList;
        /// <summary>
        /// Built on the first read and reused until the next load, so it keeps the filter that
        /// isConvertionMonth chose at that read. In the conversion month it keeps only current
        /// asset, current liability and owner rows: top-level headers plus non-header rows, minus
        /// excluded accounts. In other months it keeps every type. Because &amp;&amp; binds tighter
        /// than ||, top-level headers are kept even when excluded, and non-header rows are kept
        /// unless excluded.
        /// </summary>
        public IEnumerable<UIAccountWizardSummary> OpeningList
        {
            get
            {
                if (isConvertionMonth)
                {
                    //Fist time only, to set default value
                    if (_openingList == null)
                    {
                        _openingList = DataList.Where(x => x.AcctType == AccountType.currentasset || x.AcctType == AccountType.currentLiability || x.AcctType == AccountType.owner)
                            .Where(x => ((x.IsHeaderAccount && x.BusinessObject.ParentId == null) || !x.IsHeaderAccount) &&
                                        !OpeningBalanceExcludeList.Contains(x.Id))
                            .ToList();
                    }
                }
                else
                {
                    if (_openingList == null)
                    {
                        _openingList = DataList.Where(x => x.IsHeaderAccount && x.BusinessObject.ParentId == null ||
                                        (!x.IsHeaderAccount && !OpeningBalanceExcludeList.Contains(x.Id)))
                            .ToList();
                    }
                }

                if (_openingList == null)
                {
                    _openingList = new List<UIAccountWizardSummary>();
                }
                return _openingList;
            }
        }

        /// <summary>
        /// The total balance of the opening accounts - the total balance of the owner/profits accounts. 
        /// </summary>
        public decimal OpeningBalanceDiff
        {
            get 
            {
                // Only non-header rows count. In the conversion month, assets of 1000 less
                // liabilities of 400 less owner balances of 600 give 0.
                if (isConvertionMonth)
                {
                    return GetTypeTotal(AccountType.currentasset) - GetTypeTotal(AccountType.currentLiability) -
                        GetTypeTotal(AccountType.owner);
                }
                else
                {
                    return GetTypeTotal(AccountType.currentasset) - GetTypeTotal(AccountType.currentLiability) -
                        GetTypeTotal(AccountType.owner) - GetTypeTotal(AccountType.retearn) - GetTypeTotal(AccountType.prefit) +
                        GetTypeTotal(AccountType.expense) + GetTypeTotal(AccountType.oincome) + GetTypeTotal(AccountType.income);
                    
                }
            }
        }

        /// <summary>
        /// Compares only the month, so a year that starts in July matches a conversion date in any
        /// July of any year.
        /// </summary>
        protected bool isConvertionMonth
        {
            get
            {
                DateTime begin = Context.AccountingProperties.StartOfFinancialYear;
                DateTime convert = Context.AccountingProperties.ConvertDate;
                return begin.Month == convert.Month;
            }
        }
        /// <summary>
        /// Reading this builds the OpeningList cache if it is not built yet, and a type with no
        /// rows gives 0.
        /// </summary>
        protected decimal GetTypeTotal(AccountType acctType)
        {
            return OpeningList.Where(x => !x.IsHeaderAccount && x.AcctType == acctType).Sum(x => x.CurrentYearOpeningBalance);
        }

        /// <summary>
        /// One list is reused: each read of OpeningBalanceExcludeList clears and refills it, so a
        /// reference a caller keeps changes on the next read.
        /// </summary>
        List<int> excludeList = new List<int>();
        /// <summary>
        /// Get the account id for the exceptional accounts list
        /// </summary>
        public List<int> OpeningBalanceExcludeList
        {
            get 
            {
                // First throws if either default account setting is missing, and .Value throws if
                // its AccountId is null. Both defaults must therefore be assigned before
                // OpeningList is read.
                IUIDefaultAccount openingEarningAccount = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.OpeningBalanceEarningsAccount);
                IUIDefaultAccount accountPayableAccount = Context.DefaultAccounts.First(a => a.SettingType == DefaultAccountSettingType.AccountsPayableAccount);

                excludeList.Clear();
                excludeList.Add(openingEarningAccount.AccountId.Value);
                excludeList.Add(accountPayableAccount.AccountId.Value);

                return excludeList;
            }
        }
    }
}
