using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.Presentation.API.PresentationEntities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIAccountLookup : UIObject<IAccountLookup>
    {
        public UIAccountLookup()
        {
        }

        public UIAccountLookup(IAccountLookup businessObject) : base(businessObject)
        {
        }

        public AccountType AccountType => BusinessObject.AccountType;

        public bool IsInactiveAccount => BusinessObject.IsInactiveAccount;

        public int Id => BusinessObject.Id;

        public SubAccountType SubType => BusinessObject.SubType;

        public int? ForeignCurrencyId => BusinessObject.ForeignCurrencyId;

        public string AccountName => BusinessObject.Name;

        /// <summary>The account as lists show it: its number, then its name.</summary>
        public string DisplayAccountText => BusinessObject.Identifier + " " + BusinessObject.Name;
        public bool IsHeader => BusinessObject.IsHeader;

        public bool IsHeaderAccount => BusinessObject.IsHeader;

        public bool IsCheckingAccount => BusinessObject.SubType == SubAccountType.Bank;

        /// <summary>Whether money is paid from the account: a bank or credit card account.</summary>
        public bool IsBankingAccount => BusinessObject.SubType == SubAccountType.Bank || BusinessObject.SubType == SubAccountType.CreditCard;

        /// <summary>Whether credits raise the account's balance (liabilities, equity and income).</summary>
        public bool IsCredit => AccountType == AccountType.Liability || AccountType == AccountType.Equity || AccountType == AccountType.Revenue || AccountType == AccountType.OtherIncome;

        /// <summary>The account this row stands for, read from the company file; null when it is gone.</summary>
        public IUIEntity GetUIEntityFromLookup()
        {
            IAccount account;
            if (Context == null || !Context.TryGetReferenceObject(BusinessObject.Id, out account))
            {
                return null;
            }
            var model = new UIAccount(account);
            model.SetContext(Context);
            return model;
        }
    }
}
