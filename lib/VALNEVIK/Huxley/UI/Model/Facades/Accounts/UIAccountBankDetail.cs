using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    /// <summary>The banking details of an account, for making bank files.</summary>
    public class UIAccountBankDetail : UIObject<IAccount>
    {
        public UIAccountBankDetail(IAccount account) : base(account)
        {
            Bank = new UIAccountBank(account);
        }

        public UIAccountBank Bank { get; }

        public bool CreateBankFile
        {
            get { return BusinessObject.CreateBankFile; }
            set
            {
                BusinessObject.CreateBankFile = value;
                OnPropertyChanged(nameof(CreateBankFile));
            }
        }

        /// <summary>The bank's code for the account's bank files.</summary>
        public string BankCode
        {
            get { return BusinessObject.BankCode; }
            set
            {
                BusinessObject.BankCode = value;
                OnPropertyChanged(nameof(BankCode));
            }
        }

        /// <summary>The name the bank files give as the payer.</summary>
        public string CompanyTradingName
        {
            get { return BusinessObject.CompanyTradingName; }
            set
            {
                BusinessObject.CompanyTradingName = value;
                OnPropertyChanged(nameof(CompanyTradingName));
            }
        }

        /// <summary>The direct entry user id the bank issued for bank files.</summary>
        public string DirectEntryUserId
        {
            get { return BusinessObject.DirectEntryUserId; }
            set
            {
                BusinessObject.DirectEntryUserId = value;
                OnPropertyChanged(nameof(DirectEntryUserId));
            }
        }
    }
}
