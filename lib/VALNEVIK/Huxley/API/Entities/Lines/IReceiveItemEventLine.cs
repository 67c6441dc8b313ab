using VALNEVIK.Huxley.API.Core;

namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>Units of an order's item line received, and their value debited to the line's account.</summary>
    public interface IReceiveItemEventLine
    {
        int PurchaseOrderItemLineId { get; set; }
        string Description { get; set; }
        int? ItemId { get; set; }
        int? LocationId { get; set; }
        int? AccountId { get; set; }
        int? JobId { get; set; }
        decimal UnitCount { get; set; }
        MutableAmount Amount { get; }
        decimal? AmountForeign { get; set; }
        MutableAmount UnitAmount { get; }
        decimal? UnitAmountForeign { get; set; }
    }
}
