using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Reads what the company file keeps of items received against orders: one receipt for each
    /// order, which receiving more adds to. A receipt is never reversed apart from its order.
    /// </summary>
    public class ReceiveItemEventService : IIntReceiveItemEventService
    {
        private readonly CompanyFileDatabase _database;

        public ReceiveItemEventService(CompanyFileDatabase database)
        {
            _database = database;
        }

        /// <summary>The reference of the stock movements a receipt posts.</summary>
        public static string Reference(int receiveItemEventId)
        {
            return "RECEIVE " + receiveItemEventId;
        }

        public int GetReceiveItemIdByOrderId(int purchaseOrderId)
        {
            return _database.FindAll<IReceiveItemEvent>().FirstOrDefault(r => r.PurchaseOrderId == purchaseOrderId)?.Id ?? 0;
        }

        public bool IsReceiveItemReversalByOrderId(int purchaseOrderId)
        {
            return false;
        }

        public bool IsReceiveItemHasReversalByOrderId(int purchaseOrderId)
        {
            return false;
        }
    }
}
