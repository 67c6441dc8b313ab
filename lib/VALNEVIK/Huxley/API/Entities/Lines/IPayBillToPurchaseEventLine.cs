namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPayBillToPurchaseEventLine : IPayBillEventLineBase
    {
        int PurchaseEventId { get; set; }
    }
}
