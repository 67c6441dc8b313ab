namespace VALNEVIK.Huxley.API.Services.Entities
{
    public interface IIntInventoryAdjustmentEventService : IInventoryAdjustmentEventService
    {
    }
}
