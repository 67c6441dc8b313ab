namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>Units of an order's item line received.</summary>
    public interface IReceiveItemEventLine
    {
        int PurchaseOrderItemLineId { get; set; }
        decimal UnitCount { get; set; }
    }
}
