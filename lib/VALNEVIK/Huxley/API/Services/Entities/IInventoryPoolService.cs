/*
 * Answers two yes-or-no questions: whether a pool of a given InventoryPoolType is open, and
 * whether any stock is negative.
 */
using VALNEVIK.Huxley.API.Enums;
using VALNEVIK.Huxley.API.Services.Core;

namespace VALNEVIK.Huxley.API.Services.Entities
{
    /// <summary>The state of the company's stock.</summary>
    public interface IInventoryPoolService : IServiceBase
    {
        bool HasOpenInventoryPool(InventoryPoolType poolType);
        bool HasNegativeInventory();
    }
}
