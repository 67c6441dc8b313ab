using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>A linked account of the company file with the account itself read from the file.</summary>
    public class UIDefaultAccount : UIObject<IUIDefaultAccount>, IUIDefaultAccount
    {
        public UIDefaultAccount()
        {
        }

        public UIDefaultAccount(IUIDefaultAccount defaultAccount) : base(defaultAccount)
        {
        }

        public DefaultAccountSettingType SettingType => BusinessObject.SettingType;

        public int? AccountId => BusinessObject.AccountId;

        public UIAccount Account
        {
            get
            {
                IAccount account;
                return AccountId.HasValue && Context != null && Context.TryGetReferenceObject(AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
        }
    }
}
