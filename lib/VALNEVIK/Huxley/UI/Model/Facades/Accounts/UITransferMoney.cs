using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UITransferMoney : UIEntity<ITransferMoneyEvent>
    {
        public UITransferMoney()
        {
        }

        public UITransferMoney(ITransferMoneyEvent businessObject) : base(businessObject)
        {
        }
    }
}
