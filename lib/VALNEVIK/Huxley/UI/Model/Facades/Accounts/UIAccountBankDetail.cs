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
    }
}
