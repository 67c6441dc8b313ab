/*
 * Typed list pairing UITransferMoney facades with their ITransferMoneyEvent objects; it adds no
 * members.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Accounts
{
    public class UITransferMoneyList : UIEntityList<UITransferMoney, ITransferMoneyEvent>
    {
    }
}
