/*
 * A list of default account wrappers over the default account settings; the item constructor hands
 * the settings to the base list as given.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Setup
{
    public class UIDefaultAccountList : UIObjectList<UIDefaultAccount, IDefaultAccountSetting>
    {
        public UIDefaultAccountList()
        {
        }

        public UIDefaultAccountList(IEnumerable<IDefaultAccountSetting> items) : base(items)
        {
        }
    }
}
