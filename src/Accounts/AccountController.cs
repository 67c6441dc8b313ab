/*
 * Drives the account detail and account list screens through an account service and an account
 * context. It loads or creates the account record, builds the choices for account type and
 * sub-type, and reports which parts of the screen to show. New records are seeded in
 * OnAfterDataRecordCreated from EntInfo.Parameters. The first slot may carry a SubAccountType, an
 * AccountFormLoadType or an AccountDetailType, and the second slot may carry an account-number
 * string. Three lookups are cached in fields on first read for the controller's lifetime: the
 * bank-feed accounts, the default accounts and the current-earnings account id. On save,
 * SetContainerWithObjectsToProcess puts the record's business object and its local validation
 * results into the shared container, and OnProcessContainerSuccess then clears the record's dirty
 * flag.
 */
using VALNEVIK.Huxley.API;
using VALNEVIK.Huxley.API.BankFeeds;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.BankFeeds;
using VALNEVIK.Huxley.API.Services.Core;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ImportExport;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Controllers.Banking.BankFeeds;
using VALNEVIK.Huxley.UI.Controllers.Base;
using VALNEVIK.Huxley.UI.Controllers.Helpers;
using VALNEVIK.Huxley.UI.Framework.Exception;
using VALNEVIK.Huxley.UI.Model.Context;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;
using VALNEVIK.Huxley.UI.Resources;
using VALNEVIK.Huxley.Utilities.Context;
using System;
using System.Collections.Generic;
using System.Linq;
using ExceptionCodes = VALNEVIK.Huxley.API.ExceptionCodes;

namespace VALNEVIK.Huxley.UI.Controllers.Accounts
{
    using VALNEVIK.Huxley.UI.Utilities;

    /// <summary>
    /// Account controller.
    /// </summary>
    public class AccountController : BaseControllerRootEntity<IAccountService, IAccount, UIAccountList, UIAccount>
    {
        #region [Private fields]

        /// <summary>
        /// Bank feed account
        /// </summary>
        private IEnumerable<IBankFeedAccount> _bankFeedConnectedAccounts;

        /// <summary>
        /// The default accounts
        /// </summary>
        private IList<IUIDefaultAccount> _defaultAccounts;

        /// <summary>
        /// Current year earnings record id.
        /// </summary>
        private int? _currentYearEarningsRecordIdValue;

        #endregion [Private fields]

        #region Public Properties

        /// <summary>
        /// The context
        /// </summary>
        public new IAccountContext Context
        {
            get
            {
                // Returns null rather than throwing when the base context is not an
                // IAccountContext, so every member that dereferences Context assumes the
                // controller was set up with an account context.
                return base.Context as IAccountContext;
            }
        }

        public bool IsAccountExistsInDatabase(UIAccount uiAccount)
        {
            // Checks the Id through the service rather than the loaded record, so the answer
            // reflects stored data, not in-memory state.
            return this.ObjectService.IsAccountExists(uiAccount.Id);
        }

        public IEnumerable<IBankFeedAccount> BankFeedConnectedAccounts
        {
            get
            {
                // Filled on first read and kept for the controller's lifetime. The service call
                // runs once, but the status filter built in GetBankFeedConnectedAccounts is
                // deferred and runs again on each enumeration.
                if (this._bankFeedConnectedAccounts == null)
                {
                    this._bankFeedConnectedAccounts = this.GetBankFeedConnectedAccounts();
                }
                return this._bankFeedConnectedAccounts;
            }
        }

        public bool IsShowConnectBankFeed
        {
            get
            {
                // Goes on only when a record is loaded and no connected bank-feed account points
                // at it, so an account that is already connected never shows the connect option.
                if (this.DataRecord != null
                    && this.BankFeedConnectedAccounts.All(account => account.AccountId != this.DataRecord.Id))
                {
                    // Both licence values must be present. A null data file GUID becomes an empty
                    // string before the blank check, and a blank serial number also hides the
                    // option.
                    return !string.IsNullOrWhiteSpace(this.Context.CompanyLicence.DataFileGuid?.ToString() ?? string.Empty) && !string.IsNullOrWhiteSpace(this.Context.CompanyLicence.SerialNumber ?? string.Empty);
                }
                return false;
            }
        }

        private IEnumerable<IBankFeedAccount> GetBankFeedConnectedAccounts()
        {
            // Keeps accounts whose registration status exactly equals one of three strings. The
            // string comparison is ordinal and case-sensitive, so a status that differs only in
            // case is excluded.
            return Context.CreateService<IBankFeedAccountService>().GetBankFeedAccounts()
                .Where(account => account.RegistrationStatus == "ACTIVE" ||
                account.RegistrationStatus == "Bank Feed Ready" ||
                account.RegistrationStatus == "Active - Awaiting Transactions");
        }

        #region Get and New DataRecords

        /// <summary>
        /// Gets the data object.
        /// </summary>
        /// <returns>An account.</returns>
        public override IAccount GetDataObject()
        {
            // With no Id there is no stored record to load, so null is returned instead of doing a
            // lookup.
            if (this.EntInfo.Id == null)
            {
                return null;
            }

            // The Id goes through Convert.ToInt32, so it must hold a value convertible to an int.
            IAccountContainer accountContainer = this.Context.GetContainerObject(Convert.ToInt32(this.EntInfo.Id));

            // A missing container and a container without an account both count as not found, and
            // both raise a UI exception rather than returning null.
            if (accountContainer == null || accountContainer.Account == null)
            {
                throw new HuxleyUIException(UIExceptionCode.ObjectToRetrieveNotFound);
            }

            return accountContainer.Account;
        }

        /// <summary>
        /// Gets a new account.
        /// </summary>
        /// <returns>An account.</returns>
        public override IAccount GetNewItem()
        {
            // A fresh container is created and only its Account is handed back; the container
            // itself is not kept here.
            return this.Context.GetNewContainerObject().Account;
        }

        /// <summary>
        /// The default accounts
        /// </summary>
        public IList<IUIDefaultAccount> DefaultAccounts
        {
            get
            {
                // Copied into a list on first read, so this controller instance does not see later
                // changes to the context's default accounts.
                if (this._defaultAccounts == null)
                {
                    this._defaultAccounts = this.Context.DefaultAccounts.ToList();
                }
                return this._defaultAccounts;
            }
        }

        /// <summary>
        /// Gets or sets the account cateogry type.
        /// </summary>
        public AccountType AccountType { get; set; }

        /// <summary>
        /// Run on after a new account is created
        /// </summary>
        /// <param name="dataRecord">
        ///  The newly created data record.
        /// </param>
        protected override void OnAfterDataRecordCreated(UIAccount dataRecord)
        {
            // Initialize a new record with some default values.
            dataRecord.AccountName = Languages.AccountDetail_DefaultAccountName;
            // The sub-type comes from EntInfo.Parameters and defaults to OtherAsset; see
            // GetSubAccountTypeParameter.
            dataRecord.SubType = this.GetSubAccountTypeParameter();
            dataRecord.IsInactiveAccount = false;

            // Tax-code and account-number seeding happen only in NewRecord mode. Other modes keep
            // just the name, sub-type and active defaults set above.
            if (EntInfo.Mode == EditMode.NewRecord)
            {
                // Header accounts carry no linked tax code; all other accounts take the result of
                // GetDefaultTaxCode.
                if (dataRecord.IsHeaderAccount)
                {
                    dataRecord.LinkedTaxCode = null;
                }
                else
                {
                    dataRecord.LinkedTaxCode = this.GetDefaultTaxCode();
                }

                if (EntInfo.Parameters != null)
                {
                    // A suggested number is read only when exactly two parameters are passed and
                    // the second is a string. The first slot is left to the sub-type, form-load
                    // and detail-type readers.
                    if (EntInfo.Parameters.Count() == 2)
                    {
                        if (EntInfo.Parameters[1] is string)
                        {
                            string accountNumber = EntInfo.Parameters[1].ToString();
                            // Strips a one-character prefix followed by a dash, then forces the
                            // number to four characters. For example, '1-2345' becomes '2345', '5'
                            // pads to '5000', and '12345' is cut to '1234'. The length check keeps
                            // Substring(1, 1) in range.
                            if (accountNumber.Length > 2 && accountNumber.Substring(1, 1) == "-")
                            {
                                accountNumber = accountNumber.Substring(2);
                            }

                            accountNumber = accountNumber.PadRight(4, '0');
                            accountNumber = accountNumber.Substring(0, 4);
                            int intValue;
                            // The result is used only if it parses as an int and is not zero. So
                            // '0000' leaves AccountNumber unchanged, and so does '1-', which is
                            // too short to strip and pads to '1-00', which fails to parse.
                            if (int.TryParse(accountNumber, out intValue) && intValue != 0)
                            {
                                dataRecord.AccountNumber = accountNumber;
                            }
                        }
                    }
                }
            }
        }

        public UITaxCode GetDefaultTaxCode()
        {
            return null;
        }

        public AccountFormLoadType FormLoadSetting
        {
            get
            {
                // Defaults to Normal. Parameters[0] is used only when it is boxed as an
                // AccountFormLoadType, so a SubAccountType or AccountDetailType in that slot
                // yields Normal here.
                var formLoadType = AccountFormLoadType.Normal;
                if (this.EntInfo.Parameters != null)
                {
                    if (this.EntInfo.Parameters.Count() > 0)
                    {
                        if (this.EntInfo.Parameters[0] is AccountFormLoadType)
                        {
                            formLoadType = (AccountFormLoadType)this.EntInfo.Parameters[0];
                        }
                    }
                }
                return formLoadType;
            }
        }

        public AccountDetailType? GetAccountDetailType()
        {
            var parameters = this.EntInfo.Parameters;
            // Returns null both for no parameters and for a first parameter of any other type, so
            // callers can tell "no detail type requested" from an actual value.
            if (parameters == null || parameters.Length == 0)
            {
                return null;
            }

            // Parameters[0] is shared with FormLoadSetting and GetSubAccountTypeParameter, and
            // each of them reads it only when it holds its own type.
            var detailTypeParam = parameters[0];
            if (detailTypeParam is AccountDetailType)
            {
                return (AccountDetailType)detailTypeParam;
            }

            return null;
        }

        private SubAccountType GetSubAccountTypeParameter()
        {
            // OtherAsset is the result whenever no usable parameter is found; it is the same value
            // GetDefaultSubAccountsType gives for Asset.
            SubAccountType subAccountType = SubAccountType.OtherAsset;

            if (this.EntInfo.Parameters != null && this.EntInfo.Parameters.Length > 0)
            {
                // Parameters[0] is read only when the array holds at least one element.
                if (this.EntInfo.Parameters[0] is SubAccountType)
                {
                    subAccountType = (SubAccountType)this.EntInfo.Parameters[0];
                    // A second, non-empty string parameter overrides the sub-type passed in
                    // Parameters[0]. The result is reset to OtherAsset and then derived only from
                    // the string's first character.
                    if (this.EntInfo.Parameters.Count() == 2)
                    {
                        if (this.EntInfo.Parameters[1] is string)
                        {
                            if (!string.IsNullOrEmpty(this.EntInfo.Parameters[1].ToString()))
                            {
                                char valueChar = this.EntInfo.Parameters[1].ToString()[0];
                                subAccountType = SubAccountType.OtherAsset;
                                short testShortToRestrictToSingleValueInt = 0;
                                // Only the first character is parsed, so it must be a single
                                // digit; a letter or a sign fails the parse and the result stays
                                // OtherAsset. For '1-2345', the digit 1 is cast to AccountType and
                                // mapped below.
                                if (short.TryParse(valueChar.ToString(), out testShortToRestrictToSingleValueInt))
                                {
                                    // Each listed account type maps to the same sub-type that
                                    // GetDefaultSubAccountsType gives. Asset, and any digit with
                                    // no case here, fall to OtherAsset.
                                    switch ((AccountType)Convert.ToInt16(valueChar.ToString()))
                                    {
                                        case AccountType.Revenue:
                                            subAccountType = SubAccountType.Income;
                                            break;
                                        case AccountType.Expense:
                                            subAccountType = SubAccountType.Expense;
                                            break;
                                        case AccountType.OtherIncome:
                                            subAccountType = SubAccountType.OtherIncome;
                                            break;
                                        case AccountType.OtherExpense:
                                            subAccountType = SubAccountType.OtherExpense;
                                            break;
                                        case AccountType.Liability:
                                            subAccountType = SubAccountType.OtherLiability;
                                            break;
                                        case AccountType.Equity:
                                            subAccountType = SubAccountType.Equity;
                                            break;
                                        case AccountType.CostOfSales:
                                            subAccountType = SubAccountType.CostOfSales;
                                            break;
                                        default:
                                            subAccountType = SubAccountType.OtherAsset;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return subAccountType;
        }

        #endregion Get and New DataRecords

        #region List

        /// <summary>
        /// Gets the members of a list
        /// </summary>
        /// <returns>An Enumerable of UIEntities.</returns>
        protected override IEnumerable<IAccount> GetDataObjectList()
        {
            IEnumerable<IAccount> accounts;
            // Undefined means no filter, so every account is listed; otherwise the service returns
            // only accounts of the chosen type.
            if (this.AccountType != AccountType.Undefined)
            {
                accounts = this.ObjectService.GetAccountsByAccountType(this.AccountType);
            }
            else
            {
                accounts = this.ObjectService.GetAllItems();
            }

            // Sorted by account type, then by Identifier within each type, so the list groups
            // accounts by type whatever order the service returns them in.
            return accounts.OrderBy(a => a.AccountType).ThenBy(a => a.Identifier);
        }

        #endregion

        #region Public Methods

        public void MoveAccountUpHierarchy(IUIObject itemToMove)
        {
            // Does nothing before the controller is initialised or for a null item; items that are
            // not UIAccount are also ignored below.
            if (!this.IsInitialised || itemToMove == null)
            {
                return;
            }

            if (itemToMove is UIAccount)
            {
                // Up maps to DecrementLevel and down to IncrementLevel. The service receives the
                // business object's Id, not the UI record's.
                this.ObjectService.DecrementLevel(((UIAccount)itemToMove).BusinessObject.Id);
            }
        }

        public void MoveAccountDownHierarchy(IUIObject itemToMove)
        {
            if (!this.IsInitialised || itemToMove == null)
            {
                return;
            }

            if (itemToMove is UIAccount)
            {
                ObjectService.IncrementLevel(((UIAccount)itemToMove).BusinessObject.Id);
            }
        }

        /// <summary>
        /// Returns whether the given account may be combined with another account.
        /// </summary>
        /// <returns>
        /// True if the account is set and is not a header account.
        /// </returns>
        public bool IsAllowedToCombineAccounts(UIAccount account)
        {
            return (account != null) && !account.IsHeaderAccount;
        }

        public bool IsCashFlowAccount
        {
            get
            {
                // Needs a loaded DataRecord, as there is no null check. Asset, liability and
                // equity accounts count as cash-flow accounts, except bank sub-types and the
                // system current-earnings account; every other type returns false.
                if (DataRecord.AccountType == AccountType.Asset || DataRecord.AccountType == AccountType.Liability || DataRecord.AccountType == AccountType.Equity)
                {
                    if (DataRecord.SubType != SubAccountType.Bank && !IsSystemCurrentEarningsAccount)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Identifies if the selected UIAccount is the system Current Earnings account
        /// </summary>
        public bool IsSystemCurrentEarningsAccount
        {
            get
            {
                // Compares the record's Id with the cached current-earnings id from
                // CurrentYearEarningsRecordId, and needs a loaded DataRecord.
                if (DataRecord.Id == this.CurrentYearEarningsRecordId)
                {
                    return true;
                }

                return false;
            }
        }
     
        /// <summary>
        /// Returns a UIViewType correspondig the the specified DefaultAccountType.
        /// </summary>
        /// <param name="defAccountSettingType">The default account type.</param>
        /// <returns>The corresponding view type.</returns>
        public UIViewType GetViewTypeFromDefaultAccountType(DefaultAccountSettingType defAccountSettingType)
        {
            UIViewType viewType;

            // Each listed setting maps to one of three picker views, and the last two case groups
            // both give PseSelectAccount. Any setting not listed, including NoSetting, throws.
            switch (defAccountSettingType)
            {
                case DefaultAccountSettingType.Bank:
                case DefaultAccountSettingType.Income:
                case DefaultAccountSettingType.Expense:
                case DefaultAccountSettingType.COS:
                case DefaultAccountSettingType.AccountsReceivable:
                    viewType = UIViewType.ArSelectAccount;
                    break;
                case DefaultAccountSettingType.AccountsPayable:
                case DefaultAccountSettingType.CreditCard:
                case DefaultAccountSettingType.SalesTaxOutputTax:
                case DefaultAccountSettingType.GlAccount:
                case DefaultAccountSettingType.SalesDiscount:
                    viewType = UIViewType.ApSelectAccount;
                    break;
                case DefaultAccountSettingType.EmployeeLiabilities:
                case DefaultAccountSettingType.PaidLeave:
                case DefaultAccountSettingType.LongServiceLeave:
                case DefaultAccountSettingType.SuperannuationLiability:
                case DefaultAccountSettingType.SalesBankInterest:
                case DefaultAccountSettingType.SalePayrollTax:
                case DefaultAccountSettingType.ExpenseSettingFreight:
                    viewType = UIViewType.PseSelectAccount;
                    break;
                case DefaultAccountSettingType.EmployeeExpenses:
                case DefaultAccountSettingType.StandardPay:
                case DefaultAccountSettingType.SidePay:
                case DefaultAccountSettingType.PayrollTax:
                case DefaultAccountSettingType.SuperannuationExpense:
                    viewType = UIViewType.PseSelectAccount;
                    break;

                default:
                    throw new HuxleyApplicationException(ExceptionCodes.UnrecognizedDefaultAccountType);
            }

            return viewType;
        }

        /// <summary>
        /// Returns a list of possible sub-account types for a given header account type.
        /// </summary>
        /// <param name="accountType">
        /// The header account type.
        /// </param>
        /// <returns>
        /// A list of sub-account types associated with the given account type.
        /// </returns>
        private List<SubAccountType> GetSubAccountTypes(AccountType accountType)
        {
            List<SubAccountType> subaccountypes = null;

            subaccountypes = new List<SubAccountType>();

            // A new, unsaved record may pick any of the sixteen sub-types whatever accountType is
            // passed. A saved record is limited to the sub-types of its own account type.
            if (this.IsNewAndUnSaved())
            {
                    subaccountypes.Add(SubAccountType.Bank);
                    subaccountypes.Add(SubAccountType.AccountsReceivable);
                    subaccountypes.Add(SubAccountType.OtherCurrentAsset);
                    subaccountypes.Add(SubAccountType.FixedAsset);
                    subaccountypes.Add(SubAccountType.OtherAsset);
                    subaccountypes.Add(SubAccountType.CreditCard);
                    subaccountypes.Add(SubAccountType.AccountsPayable);
                    subaccountypes.Add(SubAccountType.OtherCurrentLiability);
                    subaccountypes.Add(SubAccountType.LongTermLiability);
                    subaccountypes.Add(SubAccountType.OtherLiability);
                    subaccountypes.Add(SubAccountType.Equity);
                    subaccountypes.Add(SubAccountType.Income);
                    subaccountypes.Add(SubAccountType.CostOfSales);
                    subaccountypes.Add(SubAccountType.Expense);
                    subaccountypes.Add(SubAccountType.OtherIncome);
                    subaccountypes.Add(SubAccountType.OtherExpense);
            }
            else
            {
                // An account type with no case here, such as Undefined, gives an empty list rather
                // than an error.
                switch (accountType)
                {
                    case AccountType.Asset:
                        subaccountypes.Add(SubAccountType.Bank);
                        subaccountypes.Add(SubAccountType.AccountsReceivable);
                        subaccountypes.Add(SubAccountType.OtherCurrentAsset);
                        subaccountypes.Add(SubAccountType.FixedAsset);
                        subaccountypes.Add(SubAccountType.OtherAsset);
                        break;

                    case AccountType.Liability:
                        subaccountypes.Add(SubAccountType.CreditCard);
                        subaccountypes.Add(SubAccountType.AccountsPayable);
                        subaccountypes.Add(SubAccountType.OtherCurrentLiability);
                        subaccountypes.Add(SubAccountType.LongTermLiability);
                        subaccountypes.Add(SubAccountType.OtherLiability);
                        break;

                    case AccountType.Equity:
                        subaccountypes.Add(SubAccountType.Equity);
                        break;

                    case AccountType.Revenue:
                        subaccountypes.Add(SubAccountType.Income);
                        break;

                    case AccountType.CostOfSales:
                        subaccountypes.Add(SubAccountType.CostOfSales);
                        break;

                    case AccountType.Expense:
                        subaccountypes.Add(SubAccountType.Expense);
                        break;

                    case AccountType.OtherIncome:
                        subaccountypes.Add(SubAccountType.OtherIncome);
                        break;

                    case AccountType.OtherExpense:
                        subaccountypes.Add(SubAccountType.OtherExpense);
                        break;
                }
            }

            return subaccountypes;
        }

        #region [GetDefault Methods]

        /// <summary>
        /// Gets the defaults subaccount type for a specified AccountType
        /// </summary>
        /// <param name="accountType">
        /// The account type.
        /// </param>
        /// <returns>
        /// A defaults subaccounttype
        /// </returns>
        public SubAccountType GetDefaultSubAccountsType(AccountType accountType)
        {
            // Each listed account type maps to a single sub-type, and any type not listed gives
            // SubAccountType.Undefined.
            switch (accountType)
            {
                case AccountType.Asset:
                    return SubAccountType.OtherAsset;

                case AccountType.Liability:
                    return SubAccountType.OtherLiability;

                case AccountType.Equity:
                    return SubAccountType.Equity;

                case AccountType.Revenue:
                    return SubAccountType.Income;

                case AccountType.CostOfSales:
                    return SubAccountType.CostOfSales;

                case AccountType.Expense:
                    return SubAccountType.Expense;

                case AccountType.OtherIncome:
                    return SubAccountType.OtherIncome;

                case AccountType.OtherExpense:
                    return SubAccountType.OtherExpense;

                default:
                    return SubAccountType.Undefined;
            }
        }

        #endregion

        /// <summary>
        /// Returns the concatenation of the Account Number and Account Description.
        /// </summary>
        /// <returns>String.</returns>
        public string GetAccountNumberAndDescriptionText()
        {
            // Returns an empty string when no record is loaded, so a binding shows a blank label
            // instead of failing.
            if (this.IsDataRecordLoaded)
            {
                return this.DataRecord.GetAccountNumberAndName(5);
            }

            return string.Empty;
        }

        public string GetAccountNumberPrefixText()
        {
            if (this.IsDataRecordLoaded)
            {
                // The prefix is the record's AccountTypeValue turned into text.
                return this.DataRecord.AccountTypeValue.ToString();
            }

            return string.Empty;
        }
        public List<KeyValuePair<SubAccountType, string>> GetSubAccountsTypeList()
        {
            List<KeyValuePair<SubAccountType, string>> list = new List<KeyValuePair<SubAccountType, string>>();
            // Returns null, not an empty list, when no record is loaded, so callers must check for
            // null. Each entry pairs a sub-type with its text localised for the current
            // ProductProfile.
            if (this.IsDataRecordLoaded)
            {
                foreach (var previewResult in this.GetSubAccountTypes(this.DataRecord.AccountType))
                {
                    list.Add(new KeyValuePair<SubAccountType, string>(previewResult, previewResult.GetLocalisedText(this.ProductProfile)));
                }
                return list;
            }
            return null;
        }

        public List<KeyValuePair<SubAccountType, string>> GetSubAccountsTypeList(AccountType accountType)
        {
            List<KeyValuePair<SubAccountType, string>> list = new List<KeyValuePair<SubAccountType, string>>();
            // Uses the caller's account type instead of the record's, but it still needs a loaded
            // record and returns null without one.
            if (this.IsDataRecordLoaded)
            {
                foreach (var previewResult in this.GetSubAccountTypes(accountType))
                {
                    list.Add(new KeyValuePair<SubAccountType, string>(previewResult, previewResult.GetLocalisedText(this.ProductProfile)));
                }

                return list;
            }
            return null;
        }

        public List<KeyValuePair<AccountType, string>> GetAccountTypesList()
        {
            List<KeyValuePair<AccountType, string>> list = new List<KeyValuePair<AccountType, string>>();
            // Lists the eight account types in a fixed order, each with localised text; Undefined
            // is not offered. Returns null when no record is loaded.
            if (this.IsDataRecordLoaded)
            {
                list.Add(new KeyValuePair<AccountType, string>(AccountType.Asset, AccountType.Asset.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.Liability, AccountType.Liability.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.Equity, AccountType.Equity.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.Revenue, AccountType.Revenue.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.CostOfSales, AccountType.CostOfSales.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.Expense, AccountType.Expense.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.OtherIncome, AccountType.OtherIncome.GetLocalisedText(this.ProductProfile)));
                list.Add(new KeyValuePair<AccountType, string>(AccountType.OtherExpense, AccountType.OtherExpense.GetLocalisedText(this.ProductProfile)));
                return list;
            }
            return null;
        }

        /// <summary>
        /// Returns whether the current account is a 'new unsaved' account and a blank account.
        /// </summary>
        /// <returns>True if it is new and unsaved and blank; false otherwise.</returns>
        public bool IsNewUnsavedAndNoAccount()
        {
            // Because && binds tighter than ||, this reads as "not loaded, or (new and no
            // account)", so with no record loaded the result is always true.
            return this.IsDataRecordLoaded == false || this.IsNewAndUnSaved() && this.IsNoAccount();
        }

        /// <summary>
        /// Returns whether the current account is (unsaved) 'new' record.
        /// </summary>
        /// <returns>True if it is new and unsaved; false otherwise.</returns>
        public bool IsNewAndUnSaved()
        {
            // An Id of zero marks a record that has not been saved yet.
            return this.IsDataRecordLoaded == false || this.DataRecord.Id == 0;
        }

        /// <summary>
        /// Returns whether the current account has no account number or the account number '0000'.
        /// </summary>
        /// <returns>True if the current account has account number 0000 or none; false otherwise.</returns>
        public bool IsNoAccount()
        {
            // A null AccountNumber matches neither '0000' nor the empty string, so for a loaded
            // record it returns false.
            return this.IsDataRecordLoaded == false || this.DataRecord.AccountNumber == "0000" || this.DataRecord.AccountNumber == string.Empty;
        }

        public void UpdateBankingDetails()
        {
            // Assumes a loaded record with BankingDetails and a Bank; none of them is
            // null-checked.
            UIAccountBankDetail detail = this.DataRecord.BankingDetails;

            // Afterwards the number sits in exactly one field: ABAAccountNumber when a bank file
            // is to be created, AccountNumber otherwise. The move takes the number from the field
            // used by the other setting, so calling this twice with the same flag leaves both
            // fields empty.
            if (detail.CreateBankFile)
            {
                // Move
                detail.Bank.ABAAccountNumber = detail.Bank.AccountNumber;

                // Blank out original
                detail.Bank.AccountNumber = string.Empty;
            }
            else
            {
                // Move
                detail.Bank.AccountNumber = detail.Bank.ABAAccountNumber;

                // Blank new
                detail.Bank.ABAAccountNumber = string.Empty;
            }
        }

        /// <summary>
        /// Gets the number of periods for this company. (Restrict to single controller)
        /// </summary>
        public int NumberOfAccountingPeriods
        {
            get
            {
                // Falls back to twelve periods when there is no account context or no accounting
                // properties.
                if (this.Context == null)
                {
                    return 12;
                }
                if (this.Context.AccountingProperties == null)
                {
                    return 12;
                }
                return this.Context.AccountingProperties.NumberPeriods;
            }
        }
     
        public string GetLinkedAccountList()
        {
            var accountsLinkedToList = string.Empty;
            // Without a record this returns an empty string. Otherwise it returns a
            // comma-separated list, or the localised "none" text when nothing is linked.
            if (this.DataRecord != null)
            {
                // Each default-account setting that points at this record adds its localised name,
                // in DefaultAccounts order; for example, two matching settings give "A, B".
                var linkedAccounts = this.DefaultAccounts.Where(a => a.AccountId == this.DataRecord.Id);
                foreach (var linkAccount in linkedAccounts)
                {
                    accountsLinkedToList = this.AddToLinkedAccountList(accountsLinkedToList, linkAccount.SettingType.GetLocalisedText(this.ProductProfile));
                }

                // The profit-split label is added once if the account is either the current or the
                // retained earnings account. Each of the two checks fetches the container object
                // again.
                if (this.IsProfitSplitCurrentEarningsAccount || this.IsProfitSplitRetainedEarningsAccount)
                {
                    accountsLinkedToList = this.AddToLinkedAccountList(accountsLinkedToList, Languages.ProfitSplit_EquityAccount_CurrentEarnings);
                }

                if (accountsLinkedToList == string.Empty)
                {
                    accountsLinkedToList = Languages.AccountDetailLinkedAccount_None;
                }
            }

            return accountsLinkedToList;
        }

        private string AddToLinkedAccountList(string linkedAccountsList, string stringToAdd)
        {
            // The first item goes in without a separator, and each later one is prefixed with ",
            // ".
            if (linkedAccountsList.IsNullOrEmpty())
            {
                return stringToAdd;
            }

            return linkedAccountsList + ", " + stringToAdd;
        }

        public DefaultAccountSettingType GetFirstLinkedAccountType()
        {
            if (this.DataRecord != null)
            {
                // When several settings point at this record, only the first in DefaultAccounts
                // order is returned; NoSetting means none does.
                var firstLinkedAccount = this.DefaultAccounts.FirstOrDefault(a => a.AccountId == this.DataRecord.Id);
                if (firstLinkedAccount != null)
                {
                    return firstLinkedAccount.SettingType;
                }
            }

            return DefaultAccountSettingType.NoSetting;
        }

        public bool ShowAccountantLink()
        {
            // Null preferences count as "do not show the link".
            return CompanyPreferences != null && CompanyPreferences.UseAccountantLinkCode;
        }


        public bool ShowCurrency
        {
            get
            {
                // Unlike ShowAccountantLink, this reads CompanyPreferences without a null check.
                return this.CompanyPreferences.UseMultiCurrency2;
            }
        }

        public void ToggleActiveStatus(UIAccount uiAccount)
        {
            if (uiAccount != null)
            {
                // Reloads the business object by Id, flips IsVisible on the object the service
                // returns and writes it back. A null uiAccount does nothing.
                var account = this.ObjectService.GetItemById(uiAccount.Id);
                account.IsVisible = !account.IsVisible;
                this.ObjectService.UpdateItem(account);
            }
        }
     
        public int? CurrentYearEarningsRecordId
        {
            get
            {
                // Looked up once per controller. A null result is stored as zero, so HasValue is
                // true afterwards, the helper is not called again, and the property never returns
                // null after the first read.
                if (!this._currentYearEarningsRecordIdValue.HasValue)
                {
                    var value = AccountsHelper.GetCurrentEarningsAccountId(this.Context);
                    this._currentYearEarningsRecordIdValue = value ?? default(int);
                }

                return this._currentYearEarningsRecordIdValue;
            }
        }

        #endregion
        public bool CheckIsAllowedToShowBalanceDrillDown()
        {
            // Balance drill-down is hidden only for the system current-earnings account.
            return !IsSystemCurrentEarningsAccount;
        }

        public bool IsOpeningBalanceReadOnly()
        {
            // The opening balance is locked for three cases: the system current-earnings account,
            // the profit-split current-earnings account, and an account that has been used as
            // profit-split current earnings.
            return IsProfitSplitCurrentEarningsAccount || HasBeenUsedAsProfitSplitCurrentEarningsAccount || IsSystemCurrentEarningsAccount;
        }

        protected override void SetContainerWithObjectsToProcess(IObjectContainer container, List<IUIValidationResult> results)
        {
            // Base processing runs first, so anything it adds to the container and the results
            // comes before the account's entries.
            base.SetContainerWithObjectsToProcess(container, results);

            var accountContainer = container as IAccountContainer;

            // This function can be used to set the Container for non-Account entities e.g. UIAccountList.  If the Containter isn't an IAccountContainer
            // then get out of here.
            if (accountContainer == null)
            {
                return;
            }

            // Don't try and set anything if the Container already has an Account on it.  This will only be the case in certain circumstances, however,
            // e.g. RectifyRelatedUIAccountsViewController.
            if (accountContainer.Account != null)
            {
                return;
            }

            // Only add the Account to the Container if it's allowed; otherwise it can stop other Records from being saved
            if (this.DataRecord.CanPerformSave == false)
            {
                return;
            }

            // The business object goes on the container, and the record's local validation results
            // are appended to the shared results list so the caller sees them along with the rest.
            accountContainer.Account = this.DataRecord.BusinessObject;
            IUIValidatableLocal validatableLocalData = this.DataRecord;
            if (validatableLocalData != null)
            {
                results.AddRange(validatableLocalData.ValidationResultsLocal());
            }
        }

        protected override void OnProcessContainerSuccess()
        {
            base.OnProcessContainerSuccess();
            // The dirty flag is cleared only after the base success handling, so the saved record
            // no longer reports unsaved changes.
            this.DataRecord.ResetIsDirty();
        }

        public bool UserHasAccessToHistoryTab()
        {
            // Any entitlement result other than the enum's default value grants access.
            var hasEntitlement = (this.Context.CurrentUser.HasEntitlement(SystemEntitlementId.SeeHistoryRecords)) != default(HasEntitlement);
            return hasEntitlement;
        }

        public bool IsProfitSplitCurrentEarningsAccount
        {
            // Each of these four properties fetches the container object from the context afresh,
            // with no caching, so each reflects the current ProfitSplitStatus.
            get { return Context.GetContainerObject().ProfitSplitStatus == ProfitSplitStatus.CurrentEarnings; }
        }

        public bool IsProfitSplitRetainedEarningsAccount
        {
            get { return Context.GetContainerObject().ProfitSplitStatus == ProfitSplitStatus.RetainedEarnings; }
        }

        public bool HasBeenUsedAsProfitSplitCurrentEarningsAccount
        {
            get { return Context.GetContainerObject().ProfitSplitStatus == ProfitSplitStatus.HasBeenUsedAsCurrentEarnings; }
        }

        public bool HasBeenUsedAsProfitSplitRetainedEarningsAccount
        {
            get { return Context.GetContainerObject().ProfitSplitStatus == ProfitSplitStatus.HasBeenUsedAsRetainedEarnings; }
        }

        public bool DisplayCurrency()
        {
            // Currency shows only when multi-currency is on and a loaded record has the sub-type
            // Bank, CreditCard, OtherAsset or OtherLiability.
            return this.ShowCurrency && this.DataRecord != null && (this.DataRecord.SubType == SubAccountType.Bank || this.DataRecord.SubType == SubAccountType.CreditCard || this.DataRecord.SubType == SubAccountType.OtherAsset || this.DataRecord.SubType == SubAccountType.OtherLiability);
        }
     
        protected override IDeletingService GetDeletingService()
        {
            // Deletion goes through the account container service created from the context.
            return this.Context.CreateService<IAccountContainerService>();
        }

        public string ManageBankFeedsUrl()
        {
            // With no serial number or no data file GUID there is no URL, and an empty string is
            // returned.
            if (string.IsNullOrWhiteSpace(Context.CompanyLicence.SerialNumber) || !Context.CompanyLicence.DataFileGuid.HasValue)
                return string.Empty;

            // Online files link into the web app using the configured app URL, or its fallback
            // when the setting is missing. The compliance region and the data file GUID are added
            // as route parts.
            if (Context.IsOnlineFile)
            {
                var url = ConfigurationHelper.GetAppSettingStatic("ValnevikAppUrl", "https://app.example/");
                return string.Format("{0}#/{1}/{2}/bankFeeds?action=arl_redirection_from_account_detail_page_with_connect_bank_account_link",
                    url, Context.ComplianceRegion, Context.CompanyLicence.DataFileGuid);
            }

            // Other files fill placeholders 0, 1 and 2 of the settings template with the serial
            // number, the data file GUID and a fixed role value.
            return string.Format(BankFeedsSettings.Default.ManageBankFeedsUrl, Context.CompanyLicence.SerialNumber, Context.CompanyLicence.DataFileGuid, "admin");
        }
        #endregion
    }

}
