/*
 * Contract for the receive money screen. It hands out containers for the current, a stored, an
 * action's, a reversing or a new cash receipt, the new one built from reset parameters.
 * SaveWithReset is a flag the caller reads and sets.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.ApplicationServices.ResetParameters.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface IReceiveMoneyContext : IUIContext, IUIContainerProcessContext
    {
        bool SaveWithReset { get; set; }
        IReceiveMoneyContainer GetContainerObject();
        IReceiveMoneyContainer GetContainerObject(int cashReceiptId);
        IReceiveMoneyContainer GetContainerObjectByActionId(int actionId);
        IReceiveMoneyContainer GetReversalContainerObject(int cashReceiptId);
        IReceiveMoneyContainer GetNewContainerObject(IReceiveMoneyResetParameters resetParameters);
    }
}
