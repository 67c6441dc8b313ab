using System.Linq;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Accounting;
using VALNEVIK.Huxley.Services.Core;

namespace VALNEVIK.Huxley.Services.Entities
{
    /// <summary>
    /// Reads what the company file keeps of items received against orders. Receiving items is
    /// not yet a screen of the program (the receive-items controller is left out), so a file
    /// holds none and every order answers "nothing received".
    /// </summary>
    public class ReceiveItemEventService : IIntReceiveItemEventService
    {
        private readonly CompanyFileDatabase _database;

        public ReceiveItemEventService(CompanyFileDatabase database)
        {
            _database = database;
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
