/*
 * Holds UIAccount wrappers over IAccount entities; both constructors, empty or from accounts,
 * defer to UIEntityList.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UIAccountList : UIEntityList<UIAccount, IAccount>
    {
        public UIAccountList() { }

        public UIAccountList(IEnumerable<IAccount> accounts) : base(accounts) { }
    }
}
