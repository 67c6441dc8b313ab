namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IReceivePaymentToSaleEventLine : IReceivePaymentEventLineBase
    {
        int SaleEventId { get; set; }
    }
}
