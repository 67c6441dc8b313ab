/*
 * Contract for the transfer money screen. It gives containers for the current, a stored, an
 * action's, a reversing or a new transfer, and a nullable id of the saved transfer.
 */
using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ITransferMoneyEventContext : IUIContext, IUIContainerProcessContext
    {
        int? SavedTransferMoneyId { get; }
        ITransferMoneyEventContainer GetContainerObject();
        ITransferMoneyEventContainer GetContainerObject(int transferId);
        ITransferMoneyEventContainer GetContainerObjectByActionId(int actionId);
        ITransferMoneyEventContainer GetReversalContainerObject(int transferId);
        ITransferMoneyEventContainer GetNewContainerObject();
    }
}
