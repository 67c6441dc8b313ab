/*
 * Returns every inventory transaction posted by one event, looked up by its integer id; there are
 * no write calls.
 */
using System.Collections.Generic;
using VALNEVIK.Huxley.API.Entities;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The stock movements a transaction posted.</summary>
    public interface IInventoryTransactionService : IServiceBase
    {
        IEnumerable<IInventoryTransaction> GetTransactionsByEventId(int eventId);
    }
}
