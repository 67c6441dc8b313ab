/*
 * Supplies account lookups for a picker control: a set of filter settings, quick queries over the
 * loaded DataList, and account creation from typed text. Each filter property setter stores its
 * value and then calls ResetData, so the lookup data is refreshed for the new setting.
 * GetSecondaryAccounts finds accounts related to a given one by sub-account type. It reads the
 * context's cached lookup data when there is any, and otherwise calls the service. PerformEasyAdd
 * splits free text into an account number and a name, then inserts the account through the
 * easy-add service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.Presentation.API;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.API.Enums;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.UserPreferences;
using VALNEVIK.Huxley.UI.Resources;
// ReSharper disable FunctionComplexityOverflow

namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
    public partial class AccountLookupController : BaseLookupController<IPresentationLookupService, IAccountLookup,
        UIAccountLookup, VALNEVIK.Huxley.API.Entities.IAccount, VALNEVIK.Huxley.API.Services.Entities.IAccountService>
    {
        /// <summary>
        /// Account passed to SetAccountTypeFilter; storing it is followed by ResetData.
        /// </summary>
        private UIAccount _account;

        private EntityComboBoxValueDisplayStyle _valueDisplayStyle;

        private AccountListType _acclisttype;
        private bool _ignoreInactiveAccounts;
        private bool _showForeignAccounts;
        private int? _showLocalOrForeignCurrencyId;
        private int[] _showAccountsByParentIds;

        public EntityComboBoxValueDisplayStyle ValueDisplayStyle
        {
            get { return _valueDisplayStyle; }
            set
            {
                // Every filter setter has the same shape: it assigns without comparing to the old
                // value, so assigning the same value still calls ResetData.
                _valueDisplayStyle = value;
                ResetData();
            }
        }
        public AccountListType AccListType
        {
            get { return _acclisttype; }
            set
            {
                _acclisttype = value;
                ResetData();
            }
        }
        public bool IgnoreInactiveAccounts
        {
            get { return _ignoreInactiveAccounts; }
            set
            {
                _ignoreInactiveAccounts = value;
                ResetData();
            }
        }
        public bool ShowForeignAccounts
        {
            get { return _showForeignAccounts; }
            set
            {
                _showForeignAccounts = value;
                ResetData();
            }
        }
        public int? ShowLocalOrForeignCurrencyId
        {
            get { return _showLocalOrForeignCurrencyId; }
            set
            {
                _showLocalOrForeignCurrencyId = value;
                ResetData();
            }
        }       
        public int[] ShowAccountsByParentIds
        {
            get { return _showAccountsByParentIds; }
            set
            {
                _showAccountsByParentIds = value;
                ResetData();
            }
        }

        /// <summary>
        /// Returns accounts whose sub-type is in the same group as the given account's sub-type,
        /// excluding the account itself. Slot 0 is always the account's own sub-type; the switch
        /// fills the others for known groups. Slots it does not fill keep the enum's default value.
        /// </summary>
        public IEnumerable<IAccountLookup> GetSecondaryAccounts(UIAccount account)
        {
            var subAcctTypes = new VALNEVIK.Huxley.API.Entities.SubAccountType[4];
            subAcctTypes[0] = account.SubType;
            // Example: ExpDirect gives [ExpDirect, ExpChargedLabour, ExpIndirect,
            // ExpNonChargeableLabour]. ExchangeGainOrLossSale gives [ExchangeGainOrLossSale,
            // ExchangeGainOrLossPurchase] plus two default slots. A sub-type with no case fills
            // only slot 0.
            switch (account.SubType)
            {
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExpChargedLabour:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpDirect;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpIndirect;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpNonChargeableLabour;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExpDirect:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpChargedLabour;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpIndirect;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpNonChargeableLabour;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExpIndirect:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpChargedLabour;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpDirect;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpNonChargeableLabour;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExpNonChargeableLabour:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpChargedLabour;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpDirect;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpIndirect;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExchangeGainOrLossSale:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExchangeGainOrLossPurchase;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExchangeGainOrLossPurchase:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExchangeGainOrLossSale;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.PurchaseExchangeRateVariance:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.SaleExchangeRateVariance;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.SaleExchangeRateVariance:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.PurchaseExchangeRateVariance;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.IncLiability:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpLiability;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.OthLiability;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.LongTermLiability;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.ExpLiability:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.IncLiability;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.OthLiability;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.LongTermLiability;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.OthLiability:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.IncLiability;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpLiability;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.LongTermLiability;
                    break;
                case VALNEVIK.Huxley.API.Entities.SubAccountType.LongTermLiability:
                    subAcctTypes[1] = VALNEVIK.Huxley.API.Entities.SubAccountType.IncLiability;
                    subAcctTypes[2] = VALNEVIK.Huxley.API.Entities.SubAccountType.ExpLiability;
                    subAcctTypes[3] = VALNEVIK.Huxley.API.Entities.SubAccountType.OthLiability;
                    break;
            }

            IEnumerable<IAccountLookup> dataList;
            // When the context holds cached lookup data, the filter runs in memory and also drops
            // header rows; otherwise the service is asked by sub-type list and only the account
            // itself is removed. Both branches return deferred queries that capture the account.
            if (Context.TryGetLookupData(out dataList))
            {
                return
                    dataList.Where(
                        a =>
                        !a.IsHeader && subAcctTypes.Contains(a.SubType) && !(a.Id == account.Id)
                        );
            }
            else
            {
                return (from a in ObjectService.GetDetailAccountLookupsBySubAccountTypes(subAcctTypes)
                        where !(a.Id == account.Id)
                        select a);
            }
        }

        /// <summary>
        /// Stores the account and calls ResetData, so data loaded under the previous filter is not
        /// reused.
        /// </summary>
        public void SetAccountTypeFilter(UIAccount account)
        {
            _account = account;
            ResetData();
        }

        /// <summary>
        /// Null when no data is loaded; otherwise a new materialized list holding only entries not
        /// marked inactive.
        /// </summary>
        public IList GetActiveList()
        {
            if (DataList == null) return null;
            return DataList.Where(x => !x.IsInactiveAccount).ToList();
        }

        public bool SearchAccountsByName
        {
            get
            {
                // False when no user preferences are available, so a missing preference object
                // counts as searching by number.
                return (UserPreferences != null) && UserPreferences.SearchAccountsByName;
            }
        }

        /// <summary>
        /// Returns null if no data is loaded, if the type is Unknown, or if no entry has that
        /// account type. Otherwise the first match is converted with GetUIEntityFromLookup and cast
        /// with as, so the result is also null when the converted entity is not a UIAccount.
        /// </summary>
        public UIAccount GetDefaultAccount(VALNEVIK.Huxley.API.Entities.AccountType defaultType)
        {
            if (DataList != null)
            {
                if (defaultType != VALNEVIK.Huxley.API.Entities.AccountType.Unknown)
                {
                    var defaultAccountInformation = DataList.FirstOrDefault(x => x.AccountType == defaultType);
                    if (defaultAccountInformation != null)
                    {
                        var defaultAccount = defaultAccountInformation.GetUIEntityFromLookup();

                        return defaultAccount as UIAccount;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same rules as GetDefaultAccount by type, but returns the lookup entry itself without
        /// converting it.
        /// </summary>
        public UIAccountLookup GetDefaultAccountLookup(VALNEVIK.Huxley.API.Entities.AccountType defaultType)
        {
            if (DataList != null)
            {
                if (defaultType != VALNEVIK.Huxley.API.Entities.AccountType.Unknown)
                {
                    return DataList.FirstOrDefault(x => x.AccountType == defaultType);
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the first entry that matches the caller's predicate, converts it, and casts it to
        /// UIAccount. The result is null when nothing matches or when the converted entity is
        /// another type.
        /// </summary>
        public UIAccount GetDefaultAccount(Func<UIAccountLookup,bool> queryDataList)
        {
           var result = DataList.Where(queryDataList).FirstOrDefault();
           if (result != null)
                        {
               var defaultAccount = result.GetUIEntityFromLookup();

                return defaultAccount as UIAccount;
            }
            return null;
        }

        /// <summary>
        /// First lookup entry that matches the predicate, or null.
        /// </summary>
        public UIAccountLookup GetDefaultAccountLookup(Func<UIAccountLookup, bool> queryDataList)
        {
            return DataList.Where(queryDataList).FirstOrDefault();
        }

        /// <summary>
        /// Parses text such as "4000-10 Sales": the leading run of digits and hyphens (i = 7)
        /// becomes the number "4000-10", and the rest, trimmed, becomes the name "Sales". If the
        /// whole text is digits and hyphens, or if it starts with another character (i = 0), the
        /// whole trimmed text is the number and the default name is kept.
        /// </summary>
        public UIAccount PerformEasyAdd(string sourceText)
        {
            var accountNumber = sourceText.Trim();
            var accountName = Languages.AccountDetail_DefaultAccountName;
            var i = 0;

            foreach (var character in sourceText.Trim())
            {
                if(character != '-' && !char.IsDigit(character))
                {
                    break;
                }
                i++;
            }

            // Applied only when there is both a numeric prefix and something after it; both i
            // bounds are needed so Substring gets a valid split point.
            if ((i > 0) && (i < accountNumber.Length))
            {
                accountNumber = sourceText.Trim().Substring(0, i).Trim();
                if ((i < sourceText.Trim().Length) && (sourceText.Trim().Substring(i).Trim().Length > 0))
                {
                    accountName = sourceText.Trim().Substring(i).Trim();
                }
            }

            // Pads numbers of the form digit-hyphen-... with trailing zeros up to six characters.
            // Example: "5-1" grows to "5-10", then "5-100", then "5-1000". Numbers of two
            // characters or fewer, or without a hyphen at index 1, are left unchanged.
            while ((accountNumber.Length < 6) && ((accountNumber.Length > 2) && accountNumber.IndexOf('-') == 1))
            {
                accountNumber += "0";
            }

            // InsertNewAccount returns the created account entity, which is wrapped in a UIAccount
            // and passed to SetupUIModel before it is returned. A HuxleyValidationException is
            // passed to HandleValidationException and the method returns null; other exceptions
            // propagate to the caller.
            try
            {
                var account =
                    new UIAccount(
                        Context.CreateService<VALNEVIK.Huxley.ApplicationServices.EasyAdd.IEasyAddAccountService>(false).InsertNewAccount(accountNumber, accountName));
                SetupUIModel(account);
                return account;
            }
            catch (VALNEVIK.Huxley.API.HuxleyValidationException ex)
            {
                HandleValidationException(ex);
            }
            return null;
        }

        /// <summary>
        /// The instance override ignores otherInfo and uses the controller's ObjectService.
        /// </summary>
        public override IAccountLookup GetLookupById(int id, params object[] otherInfo)
        {
            return GetLookupById(ObjectService, id);
        }

        /// <summary>
        /// Static, so callers that hold a lookup service can resolve an account lookup by id
        /// without a controller instance.
        /// </summary>
        public static IAccountLookup GetLookupById(IPresentationLookupService service, int id)
        {
            return service.GetAccountLookupById(id);
        }
    }
}
