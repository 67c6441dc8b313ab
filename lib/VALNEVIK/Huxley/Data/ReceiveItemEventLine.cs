using VALNEVIK.Huxley.API.Entities.Lines;

namespace VALNEVIK.Huxley.Data
{
    public class ReceiveItemEventLine : IReceiveItemEventLine
    {
        public int PurchaseOrderItemLineId { get; set; }
        public decimal UnitCount { get; set; }
    }
}
