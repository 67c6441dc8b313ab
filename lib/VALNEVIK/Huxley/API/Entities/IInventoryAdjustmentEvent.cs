namespace VALNEVIK.Huxley.API.Entities
{
    public interface IInventoryAdjustmentEvent : IBusinessEventBase
    {
    }
}
