using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    /// <summary>What was received against purchase orders before their bills.</summary>
    public interface IIntReceiveItemEventService : IServiceBase
    {
        /// <summary>The receive-item record of the order; 0 when none.</summary>
        int GetReceiveItemIdByOrderId(int purchaseOrderId);
        /// <summary>Whether what was received on the order is itself a reversal.</summary>
        bool IsReceiveItemReversalByOrderId(int purchaseOrderId);
        /// <summary>Whether what was received on the order has been reversed since.</summary>
        bool IsReceiveItemHasReversalByOrderId(int purchaseOrderId);
    }
}
