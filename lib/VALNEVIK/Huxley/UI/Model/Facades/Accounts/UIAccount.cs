using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;
using VALNEVIK.Huxley.UI.Model.Facades.TaxCodes;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIAccount : UIEntity<IAccount>, IUIAccount
    {
        private UITaxCode _linkedTaxCode;

        public UIAccount()
        {
        }

        public UIAccount(IAccount businessObject) : base(businessObject)
        {
        }

        /// <summary>Two accounts are the same when they are one object or both stand for the same saved account (each read of a record's account builds a new one).</summary>
        public static bool operator ==(UIAccount left, UIAccount right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && !ReferenceEquals(right, null) && left.Id != 0 && left.Id == right.Id);
        }

        public static bool operator !=(UIAccount left, UIAccount right)
        {
            return !(left == right);
        }

        public AccountType AccountType
        {
            get { return BusinessObject.AccountType; }
            set
            {
                BusinessObject.AccountType = value;
                OnPropertyChanged(nameof(AccountType));
            }
        }

        /// <summary>The type's digit, which prefixes the account number.</summary>
        public int AccountTypeValue => (int)BusinessObject.AccountType;

        public string AccountNumber
        {
            get { return BusinessObject.AccountNumber; }
            set
            {
                BusinessObject.AccountNumber = value;
                OnPropertyChanged(nameof(AccountNumber));
            }
        }

        public string Identifier => BusinessObject.Identifier;

        public string AccountName
        {
            get { return BusinessObject.Name; }
            set
            {
                BusinessObject.Name = value;
                OnPropertyChanged(nameof(AccountName));
            }
        }

        /// <summary>Setting the sub-type also sets the account type it belongs to.</summary>
        public SubAccountType SubType
        {
            get { return BusinessObject.SubType; }
            set
            {
                BusinessObject.SubType = value;
                BusinessObject.AccountType = TypeOf(value);
                OnPropertyChanged(nameof(SubType));
                OnPropertyChanged(nameof(AccountType), true);
            }
        }

        public bool IsHeaderAccount
        {
            get { return BusinessObject.IsHeader; }
            set
            {
                BusinessObject.IsHeader = value;
                OnPropertyChanged(nameof(IsHeaderAccount));
            }
        }

        public bool IsInactiveAccount
        {
            get { return !BusinessObject.IsVisible; }
            set
            {
                BusinessObject.IsVisible = !value;
                OnPropertyChanged(nameof(IsInactiveAccount));
            }
        }

        public decimal OpeningBalance
        {
            get { return BusinessObject.OpeningBalance; }
            set
            {
                BusinessObject.OpeningBalance = value;
                OnPropertyChanged(nameof(OpeningBalance));
            }
        }

        public decimal? CurrentBalance => BusinessObject.CurrentBalance;

        /// <summary>Shows the balance the file gave with the record that uses the account.</summary>
        public void InjectCurrentBalance(VALNEVIK.Huxley.API.Entities.IAccountBalance balance)
        {
            if (balance?.CurrentBalance != null && balance.AccountId == Id)
            {
                BusinessObject.CurrentBalance = balance.CurrentBalance.Value;
                OnPropertyChanged(nameof(CurrentBalance));
            }
        }

        /// <summary>Accounts are kept in the home currency only: no foreign currency, no foreign balance.</summary>
        public int? ForeignCurrencyId => null;

        public decimal? CurrentBalanceForeign => null;

        public string PaddedAccountNumber => BusinessObject.Identifier;

        /// <summary>Whether credits raise the account's balance (liabilities, equity and income).</summary>
        public bool IsCredit => AccountType == AccountType.Liability || AccountType == AccountType.Equity || AccountType == AccountType.Revenue || AccountType == AccountType.OtherIncome;

        public bool IsForeignCurrency => BusinessObject.IsForeignCurrency;

        /// <summary>Asset, liability and equity accounts, whose balances carry on from year to year.</summary>
        public bool IsBalanceSheetAccount => AccountType == AccountType.Asset || AccountType == AccountType.Liability || AccountType == AccountType.Equity;

        /// <summary>Income, cost of sales and expense accounts, whose balances start again each year.</summary>
        public bool IsProfitAndLossAccount => AccountType >= AccountType.Revenue;

        /// <summary>The account's tax code, read from the file on first use when the account has one.</summary>
        public UITaxCode LinkedTaxCode
        {
            get
            {
                if (_linkedTaxCode == null && BusinessObject.TaxCodeId.HasValue && Context != null)
                {
                    var taxCode = Context.CreateService<ITaxCodeService>(false).GetItemById(BusinessObject.TaxCodeId.Value);
                    _linkedTaxCode = taxCode == null ? null : new UITaxCode(taxCode);
                }
                return _linkedTaxCode;
            }
            set
            {
                _linkedTaxCode = value;
                BusinessObject.TaxCodeId = value?.BusinessObject.Id;
                OnPropertyChanged(nameof(LinkedTaxCode));
            }
        }

        public UIAccountBankDetail BankingDetails => new UIAccountBankDetail(BusinessObject);

        /// <summary>The account number, then the name after the given number of spaces.</summary>
        public string GetAccountNumberAndName(int spaces)
        {
            return Identifier + new string(' ', spaces) + AccountName;
        }

        private static AccountType TypeOf(SubAccountType subType)
        {
            switch (subType)
            {
                case SubAccountType.CreditCard:
                case SubAccountType.AccountsPayable:
                case SubAccountType.OtherCurrentLiability:
                case SubAccountType.LongTermLiability:
                case SubAccountType.OtherLiability:
                    return AccountType.Liability;
                case SubAccountType.Equity:
                    return AccountType.Equity;
                case SubAccountType.Income:
                    return AccountType.Revenue;
                case SubAccountType.CostOfSales:
                    return AccountType.CostOfSales;
                case SubAccountType.Expense:
                    return AccountType.Expense;
                case SubAccountType.OtherIncome:
                    return AccountType.OtherIncome;
                case SubAccountType.OtherExpense:
                    return AccountType.OtherExpense;
                case SubAccountType.Undefined:
                    return AccountType.Undefined;
                default:
                    return AccountType.Asset;
            }
        }
    }
}
