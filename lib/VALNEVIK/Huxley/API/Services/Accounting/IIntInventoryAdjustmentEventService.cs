/*
 * Declares an adjustment service that inherits IInventoryAdjustmentEventService from the Entities
 * namespace and adds nothing.
 */
using VALNEVIK.Huxley.API.Services.Entities;

namespace VALNEVIK.Huxley.API.Services.Accounting
{
    public interface IIntInventoryAdjustmentEventService : IInventoryAdjustmentEventService
    {
    }
}
