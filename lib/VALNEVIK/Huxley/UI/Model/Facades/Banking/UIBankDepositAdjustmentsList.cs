/*
 * Typed list pairing UIBankDepositAdjustments facades with their IBankDepositAdjustments objects;
 * it adds no members.
 */
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.UI.Model.Facades.Base;

namespace VALNEVIK.Huxley.UI.Model.Facades.Banking
{
    public class UIBankDepositAdjustmentsList : UIObjectList<UIBankDepositAdjustments, IBankDepositAdjustments>
    {
    }
}
