using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Entities.Lines;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    /// <summary>Items received against purchase orders, and the journal receiving them posts.</summary>
    public interface IReceiveItemEventService : IEventService<IReceiveItemEvent>
    {
        /// <summary>What was received on the order, or null when nothing was.</summary>
        IReceiveItemEvent GetItemByOrderId(int purchaseOrderId);
        IReceiveItemEventLine GetNewLine();
        /// <summary>The journal of the receipt with the order's freight line.</summary>
        IEnumerable<IJournalTransaction> PreviewEventWithPO(IReceiveItemEvent receiveItem, IPurchaseOrderFreightLine freightLine);
    }
}
