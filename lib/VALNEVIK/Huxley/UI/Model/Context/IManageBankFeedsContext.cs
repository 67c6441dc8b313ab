/*
 * Declares the manage bank feeds screen's removal of a bank feed account.
 */
using VALNEVIK.Huxley.UI.API.Base;
using VALNEVIK.Huxley.UI.Model.Facades.Banking;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IManageBankFeedsContext : IUIContext
    {
        void DeleteBankFeedAccount(UIBankFeedAccount bankFeedAccount);
    }
}
