/*
 * Parameters for resetting receive money: an action id and an optional account id.
 */
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;

namespace VALNEVIK.Huxley.ApplicationServices.ResetParameters
{
    public class ReceiveMoneyResetParameters : IReceiveMoneyResetParameters
    {
        public int ActionId { get; set; }
        public int? AccountId { get; set; }
    }
}
