using VALNEVIK.Huxley.ApplicationServices.Container.API;
using VALNEVIK.Huxley.UI.API.Base;

namespace VALNEVIK.Huxley.UI.Model.Context
{
    public interface ISettleReturnsAndDebitsContext : IUIContext, IUIContainerContext<ISettleReturnsAndDebitsContainer>
    {
        ISettleReturnsAndDebitsContainer GetNewContainerObjectByPurchaseEventId(int purchaseEventId);
        ISettleReturnsAndDebitsContainer GetContainerObject(int receiveRefundId);
        ISettleReturnsAndDebitsContainer GetReversalContainerObjectById(int receiveRefundId);
        /// <summary>Holds the stored refund to its rules: one that breaks them is no longer financially editable.</summary>
        void InjectBussinessRules(ISettleReturnsAndDebitsContainer container);
    }
}
