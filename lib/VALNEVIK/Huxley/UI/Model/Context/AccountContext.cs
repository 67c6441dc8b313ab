using System.Linq;
using VALNEVIK.Huxley.API.Services.Entities;
using VALNEVIK.Huxley.ApplicationServices.Container;
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    /// <summary>The account detail screen's context; it remembers the account it last loaded.</summary>
    public class AccountContext : UIContext, IAccountContext
    {
        private int _accountId;

        public AccountContext(IUIContext context) : base(context)
        {
        }

        /// <summary>The stored account of that id in a container, or null when it is not stored.</summary>
        public IAccountContainer GetContainerObject(int accountId)
        {
            _accountId = accountId;
            var record = Database.Table<Data.Account>().FirstOrDefault(a => a.Id == accountId);
            return record == null ? null : new AccountContainer { Account = Database.Copy(record), ProfitSplitStatus = record.ProfitSplitStatus };
        }

        /// <summary>The container of the account loaded last; a new account has no profit split part.</summary>
        public IAccountContainer GetContainerObject()
        {
            return GetContainerObject(_accountId) ?? new AccountContainer();
        }

        public IAccountContainer GetNewContainerObject()
        {
            _accountId = 0;
            return new AccountContainer { Account = CreateService<IAccountService>(false).GetNewItem() };
        }
    }
}
