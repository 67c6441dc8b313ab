/*
 * Controllers for the setup screens that map default account settings to accounts, split into
 * banking, purchases, sales and payroll variants over one abstract base. The base reads the
 * settings list from the linked-accounts container and builds a flat UI model from it on first
 * use. On save it copies the business objects of the rows a subclass's filter keeps into the
 * container and collects their local validation results. Each subclass names its setting types in
 * SaveChangesFilterObjectsToSave, which picks the rows it saves, and in OnAfterDataListLoaded,
 * which attaches the matching account object from the container's account list to each row. After
 * a successful save, every row's dirty flag is cleared and the linked-accounts cache is dropped.
 */
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API; using VALNEVIK.Huxley.API.Entities; using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Framework.Utilities;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Setup;

namespace VALNEVIK.Huxley.UI.Controllers.Setup
{
    /// <summary>
    /// Shared base for the linked-accounts screens. SetContainerWithObjectsToProcess calls
    /// SaveChangesFilterObjectsToSave, so each subclass's override decides which rows are written
    /// to the container on save.
    /// </summary>
    public abstract class LinkedAccountsController : BaseControllerBusinessObject
    <
        IDefaultAccountSettingsService,
        IDefaultAccountSetting,
        IDefaultAccountSetting,
        UIDefaultAccountList,
        UIDefaultAccount
    >
    {
        /// <summary>
        /// Cached flat model behind DefaultAccounts. It is built from DataList on the first read of
        /// that property, and nothing in this class resets it afterwards.
        /// </summary>
        private UIDefaultAccountsFlat _defaultAccounts;

        /// <summary>
        /// When the base context is not already an ILinkedAccountsContext, each read wraps it in a
        /// new LinkedAccountsContext, so state held by the wrapper is not shared between reads.
        /// </summary>
        public new ILinkedAccountsContext Context
        {
            get
            {
                if(base.Context is ILinkedAccountsContext)
                {
                    return base.Context as ILinkedAccountsContext;
                }

                return new LinkedAccountsContext(base.Context);
            }
        }

        protected override IEnumerable<IDefaultAccountSetting> GetDataObjectList()
        {
            // With no container this returns null instead of an empty sequence.
            var container = Context.GetLinkedAccountContainerObject();

            return container == null ? null : container.DefaultAccountSetting;
        }

        public UIDefaultAccountsFlat DefaultAccounts
        {
            get
            {
                // Lazy build: the model is constructed and SetupUIModel runs only once, on the
                // first read.
                if (_defaultAccounts == null)
                {
                    _defaultAccounts =
                        ConstructUIModel<UIDefaultAccountList, UIDefaultAccountsFlat>(DataList);

                    SetupUIModel(_defaultAccounts);
                }

                return _defaultAccounts;
            }
        }

        public LinkedAccountsFormLoadType FormLoadSetting
        {
            get
            {
                // Falls back to the enum's default when there are no parameters or the first one
                // is not a LinkedAccountsFormLoadType. For example, parameters { "x" } give the
                // default, and parameters { someLoadType } give someLoadType.
                var retVal = default(LinkedAccountsFormLoadType);

                // get the Setting Type parameter.
                if (EntInfo.Parameters != null && (EntInfo.Parameters as object[]).Count() > 0)
                {
                    if ((EntInfo.Parameters as object[])[0] is LinkedAccountsFormLoadType)
                    {
                        retVal = (LinkedAccountsFormLoadType)((object[])EntInfo.Parameters)[0];
                    }
                }

                return retVal;
            }
        }

        protected override IEnumerable<IUIValidationResult> ProcessValidationException(
          HuxleyValidationException exception, out bool rethrowError)
        {
            // Reading DefaultAccounts here forces the flat model to be built if it does not exist
            // yet, before the base results are converted against it.
            var results = base.ProcessValidationException(exception, out rethrowError);

            return
                  UIResultConversion.ConvertUIResultsByType(DefaultAccounts, results);
        }

        protected override IEnumerable<IUIValidationResult> SaveChangesPreValidateObjectsToSave(
          IEnumerable<IUIObject> uiObjects)
        {
            var results = base.SaveChangesPreValidateObjectsToSave(uiObjects);

            return
                  UIResultConversion.ConvertUIResultsByType(_defaultAccounts, results);
        }

        public bool IsPayRunActive
        {
            // True when the pay-run status holds a saved pay-run document id. Each read creates
            // the service and queries the status again.
            get
            {
                return Context
                          .CreateService<IPayRunContainerService>(false)
                          .GetPayRunStatus().SavedPayRunDocumentId !=
                      null;
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            // The base success handling runs first. Clearing the flags and the cache comes after
            // it.
            base.OnProcessContainerSuccess();

            // Marks every loaded row as clean, including rows that this screen's filter did not
            // save.
            foreach (var uiDefaultAccount in DataList)
            {
                uiDefaultAccount.ResetIsDirty();
            }

            // Drops the cached linked-accounts set, so a later load does not reuse the pre-save
            // values.
            Context.ClearCache(SetType.LinkedAccounts);
        }
        /// <summary>
        /// Fills the container's DefaultAccountSetting with the rows this screen saves. It acts
        /// only when the container is an ILinkedAccountsContainer whose list is still null.
        /// </summary>
        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            base.SetContainerWithObjectsToProcess(container, results);

            var linkedContainer = container as ILinkedAccountsContainer;

            if (linkedContainer == null)
            {
                return;
            }

            // A list that has already been set, whether by the base call or by a caller, is left
            // exactly as it is.
            if (linkedContainer.DefaultAccountSetting != null)
            {
                return;
            }

            // The subclass filter picks the rows to save. For example, the banking filter keeps a
            // DirectDepositAccount row but drops a BusinessBankAccount row.
            var uiDefaultAccounts = new List<UIDefaultAccount>(SaveChangesFilterObjectsToSave(DataList).Cast<UIDefaultAccount>());

            foreach (var uiDefaultAccount in uiDefaultAccounts)
            {
                // If any kept row cannot be saved, nothing is added and DefaultAccountSetting
                // stays null. No local validation results are collected either.
                if (!uiDefaultAccount.CanPerformSave)
                {
                    return;
                }
            }

            linkedContainer.DefaultAccountSetting = new List<IDefaultAccountSetting>();

            if (linkedContainer.DefaultAccountSetting != null)
            {
                foreach (var uiDefaultAccount in uiDefaultAccounts)
                {
                    // Each kept row adds its own business object, so the container holds the row
                    // objects themselves.
                    linkedContainer.DefaultAccountSetting.Add(uiDefaultAccount.BusinessObject);
                }
            }

            // Local validation results are gathered only from the kept rows, and only from those
            // that implement IUIValidatableLocal.
            foreach (var uiDefaultAccount in uiDefaultAccounts)
            {
                var validationLocalData = uiDefaultAccount as IUIValidatableLocal;
                if(validationLocalData != null)
                {
                    results.AddRange(validationLocalData.ValidationResultsLocal());
                }
            }
        }

        /// <summary>
        /// Links one setting row to its account object. It uses the first DataList row with the
        /// given setting type and the first container account whose Id equals that row's AccountId.
        /// For example, a SalesGST row with AccountId 42 gets the account with Id 42 injected. If
        /// no row matches or no account has that Id, nothing changes.
        /// </summary>
        protected void setAccountBo(DefaultAccountSettingType accountSettingType, ILinkedAccountsContainer container)
        {
            var currentLinkedAccount = DataList.FirstOrDefault(x => x.SettingType == accountSettingType);
            if (currentLinkedAccount == null)
            {
                return;
            }

            var relatedAccount = container.AccountList.FirstOrDefault(x => x.Id == currentLinkedAccount.AccountId);
            if (relatedAccount != null)
            {
                currentLinkedAccount.InjectAccountBo(relatedAccount);
            }
        }
    }

    /// <summary>
    /// Banking screen: saves only the direct-deposit and three flexible-name settings.
    /// </summary>
    public class BankingLinkedAccountsController : LinkedAccountsController
    {
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            var settingTypesControlled = new List<DefaultAccountSettingType>();
            settingTypesControlled.Add(DefaultAccountSettingType.DirectDepositAccount);
            settingTypesControlled.Add(DefaultAccountSettingType.FlexibleAccountWithNameOption1);
            settingTypesControlled.Add(DefaultAccountSettingType.FlexibleAccountWithNameOption2);
            settingTypesControlled.Add(DefaultAccountSettingType.FlexibleAccountWithNameOption3);

            // OfType drops any object that is not a UIDefaultAccount before the type check.
            return uiObjectsToSave
                    .OfType<UIDefaultAccount>()
                    .Where(x => settingTypesControlled.Contains(x.SettingType))
                    .Cast<IUIObject>();
        }

        protected override void OnAfterDataListLoaded(UIDefaultAccountList list)
        {
            base.OnAfterDataListLoaded(list);

            var currentContainer = Context.GetContainerObject();
            setAccountBo(DefaultAccountSettingType.DirectDepositAccount, currentContainer);
            setAccountBo(DefaultAccountSettingType.FlexibleAccountWithNameOption1, currentContainer);
            setAccountBo(DefaultAccountSettingType.FlexibleAccountWithNameOption2, currentContainer);
            setAccountBo(DefaultAccountSettingType.FlexibleAccountWithNameOption3, currentContainer);
            // BusinessBankAccount and OperatingBankAccount rows also get their accounts attached
            // here, although the save filter above does not include them.
            setAccountBo(DefaultAccountSettingType.BusinessBankAccount, currentContainer);
            setAccountBo(DefaultAccountSettingType.OperatingBankAccount, currentContainer);
        }
    }

    /// <summary>
    /// Purchases screen: the same seven setting types are used for saving and for linking accounts.
    /// Save-time population of the container is overridden below.
    /// </summary>
    public class PurchasesLinkedAccountsController : LinkedAccountsController
    {
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            var settingTypesControlled = new List<DefaultAccountSettingType>();
            settingTypesControlled.Add(DefaultAccountSettingType.PurchaseTransport);
            settingTypesControlled.Add(DefaultAccountSettingType.PurchaseTransportFromFreight);
            settingTypesControlled.Add(DefaultAccountSettingType.PurchaseTransportForFreight);
            settingTypesControlled.Add(DefaultAccountSettingType.PurchaseTransportToFreight);
            settingTypesControlled.Add(DefaultAccountSettingType.PurchaseInventory);
            settingTypesControlled.Add(DefaultAccountSettingType.PurchaseVariations);
            settingTypesControlled.Add(DefaultAccountSettingType.TradePayable);

            return uiObjectsToSave
                    .OfType<UIDefaultAccount>()
                    .Where(x => settingTypesControlled.Contains(x.SettingType))
                    .Cast<IUIObject>();
        }

        protected override void OnAfterDataListLoaded(UIDefaultAccountList list)
        {
            base.OnAfterDataListLoaded(list);

            var currentContainer = Context.GetContainerObject();
            setAccountBo(DefaultAccountSettingType.PurchaseTransport, currentContainer);
            setAccountBo(DefaultAccountSettingType.PurchaseTransportFromFreight, currentContainer);
            setAccountBo(DefaultAccountSettingType.PurchaseTransportForFreight, currentContainer);
            setAccountBo(DefaultAccountSettingType.PurchaseTransportToFreight, currentContainer);
            setAccountBo(DefaultAccountSettingType.PurchaseInventory, currentContainer);
            setAccountBo(DefaultAccountSettingType.PurchaseVariations, currentContainer);
            setAccountBo(DefaultAccountSettingType.TradePayable, currentContainer);
        }

        protected override void OnProcessContainerSuccess()
        {
            // The base version already resets every row and clears the linked-accounts cache, so
            // this loop resets rows that have just been reset.
            base.OnProcessContainerSuccess();

            foreach (var uiDefaultAccount in DataList)
            {
                uiDefaultAccount.ResetIsDirty();
            }
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // This runs LinkedAccountsController's version first. That version can already fill
            // DefaultAccountSetting from the filtered rows, and in that case the null check below
            // returns straight away.
            base.SetContainerWithObjectsToProcess(container, results);

            var linkedContainer = container as ILinkedAccountsContainer;

            if (linkedContainer == null)
            {
                return;
            }

            if (linkedContainer.DefaultAccountSetting != null)
            {
                return;
            }

            // Unlike the base, this checks CanPerformSave on every loaded row, not only the
            // filtered ones. One unsavable row of any type leaves the list null.
            foreach (var uiDefaultAccount in DataList)
            {
                if (!uiDefaultAccount.CanPerformSave)
                {
                    return;
                }
            }

            linkedContainer.DefaultAccountSetting = new List<IDefaultAccountSetting>();

            if (linkedContainer.DefaultAccountSetting != null)
            {
                foreach (var uiDefaultAccount in DataList)
                {
                    // COA-2106 Mapping feature should allow the user to save blank setting
                    // Only need to return the account which has been mapped
                    if (uiDefaultAccount.BusinessObject.AccountId.HasValue)
                        linkedContainer.DefaultAccountSetting.Add(uiDefaultAccount.BusinessObject);
                }
            }

            // Validation here comes from DataRecord as a whole, not from each row.
            var validationLocalData = DataRecord as IUIValidatableLocal;
            if (validationLocalData != null)
            {
                results.AddRange(validationLocalData.ValidationResultsLocal());
            }
        }
    }

    /// <summary>
    /// Sales screen: six sales setting types, used for both saving and account linking.
    /// </summary>
    public class SalesLinkedAccountsController : LinkedAccountsController
    {
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            var settingTypesControlled = new List<DefaultAccountSettingType>();
            settingTypesControlled.Add(DefaultAccountSettingType.SalesGST);
            settingTypesControlled.Add(DefaultAccountSettingType.SalesCostOfGoodsSold);
            settingTypesControlled.Add(DefaultAccountSettingType.SalesFreightGST);
            settingTypesControlled.Add(DefaultAccountSettingType.SalesFreightSales);
            settingTypesControlled.Add(DefaultAccountSettingType.SalesUndeliveredFreightAsset);
            settingTypesControlled.Add(DefaultAccountSettingType.SalesUndeliveredFreightLiability);

            return uiObjectsToSave
                    .OfType<UIDefaultAccount>()
                    .Where(x => settingTypesControlled.Contains(x.SettingType))
                    .Cast<IUIObject>();
        }

        protected override void OnAfterDataListLoaded(UIDefaultAccountList list)
        {
            base.OnAfterDataListLoaded(list);

            var currentContainer = Context.GetContainerObject();
            setAccountBo(DefaultAccountSettingType.SalesGST, currentContainer);
            setAccountBo(DefaultAccountSettingType.SalesCostOfGoodsSold, currentContainer);
            setAccountBo(DefaultAccountSettingType.SalesFreightGST, currentContainer);
            setAccountBo(DefaultAccountSettingType.SalesFreightSales, currentContainer);
            setAccountBo(DefaultAccountSettingType.SalesUndeliveredFreightAsset, currentContainer);
            setAccountBo(DefaultAccountSettingType.SalesUndeliveredFreightLiability, currentContainer);
        }
    }

    /// <summary>
    /// Payroll screen: five payroll setting types, plus FlexibleAccountWithNameOption1.
    /// </summary>
    public class PayrollLinkedAccountsController : LinkedAccountsController
    {
        protected override IEnumerable<IUIObject> SaveChangesFilterObjectsToSave(IEnumerable<IUIObject> uiObjectsToSave)
        {
            var settingTypesControlled = new List<DefaultAccountSettingType>();

            settingTypesControlled.Add(DefaultAccountSettingType.PayrollSuperAnnuationExpenseAccount);
            settingTypesControlled.Add(DefaultAccountSettingType.PayrollSuperAnnuationPayableAccount);
            // FlexibleAccountWithNameOption1 is also in the banking screen's filter, so saves from
            // either screen include that row.
            settingTypesControlled.Add(DefaultAccountSettingType.FlexibleAccountWithNameOption1);
            settingTypesControlled.Add(DefaultAccountSettingType.PayrollPayAsYouGoTaxPayableAccount);
            settingTypesControlled.Add(DefaultAccountSettingType.PayrollPayAsYouGoTaxSettlementAccount);
            settingTypesControlled.Add(DefaultAccountSettingType.PayrollExpenseControlAccount);

            return uiObjectsToSave
                    .OfType<UIDefaultAccount>()
                    .Where(x => settingTypesControlled.Contains(x.SettingType))
                    .Cast<IUIObject>();
        }

        protected override void OnAfterDataListLoaded(UIDefaultAccountList list)
        {
            base.OnAfterDataListLoaded(list);

            var currentContainer = Context.GetContainerObject();
            setAccountBo(DefaultAccountSettingType.PayrollSuperAnnuationExpenseAccount, currentContainer);
            setAccountBo(DefaultAccountSettingType.PayrollSuperAnnuationPayableAccount, currentContainer);
            setAccountBo(DefaultAccountSettingType.FlexibleAccountWithNameOption1, currentContainer);
            setAccountBo(DefaultAccountSettingType.PayrollPayAsYouGoTaxPayableAccount, currentContainer);
            setAccountBo(DefaultAccountSettingType.PayrollPayAsYouGoTaxSettlementAccount, currentContainer);
            setAccountBo(DefaultAccountSettingType.PayrollExpenseControlAccount, currentContainer);
        }
    }
}
