/*
 * A list type pairing UIJobBalance facades with IJobBalance entities. Both constructors only pass
 * on to the UIEntityList base, and one passes the balances it is given.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Jobs
{
    public class UIJobBalanceList : UIEntityList<UIJobBalance, IJobBalance>
    {
        public UIJobBalanceList() { }

        public UIJobBalanceList(IEnumerable<IJobBalance> balances) : base(balances) { }
    }
}
