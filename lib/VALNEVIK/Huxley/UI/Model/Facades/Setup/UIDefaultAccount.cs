using VALNEVIK.Huxley.API.Core;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Accounts;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    /// <summary>A linked account of the company file with the account itself read from the file.</summary>
    public class UIDefaultAccount : UIObject<IDefaultAccountSetting>, IUIDefaultAccount
    {
        private IAccount _account;

        public UIDefaultAccount()
        {
        }

        public UIDefaultAccount(IDefaultAccountSetting defaultAccount) : base(defaultAccount)
        {
        }

        public DefaultAccountSettingType SettingType => BusinessObject.SettingType;

        public int? AccountId
        {
            get { return BusinessObject.AccountId; }
            set
            {
                BusinessObject.AccountId = value;
                _account = null;
                Dirty = true;
                OnPropertyChanged(nameof(AccountId));
            }
        }

        /// <summary>Set when the account is chosen or a chosen one is put back; the setup assistant saves only these.</summary>
        public bool Dirty { get; set; }

        public byte[] ChangeCtr { get; set; }

        public UIAccount Account
        {
            get
            {
                IAccount account = _account;
                return _account != null || AccountId.HasValue && Context != null && Context.TryGetReferenceObject(AccountId.Value, out account) ? BuildUIObject<IAccount, UIAccount>(account) : null;
            }
        }

        public void InjectAccountBo(IAccount account)
        {
            _account = account;
        }
    }
}
