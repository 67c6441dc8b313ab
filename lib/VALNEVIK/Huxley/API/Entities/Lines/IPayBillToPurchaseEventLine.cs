namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IPayBillToPurchaseEventLine : IPayBillEventLineBase
    {
        int PurchaseEventId { get; set; }
        /// <summary>Where the gain or loss on a deposit paid in another currency goes, when the order it was paid on becomes a bill.</summary>
        int? GainLossAccountId { get; set; }
        decimal? GainLossAmount { get; set; }
    }
}
