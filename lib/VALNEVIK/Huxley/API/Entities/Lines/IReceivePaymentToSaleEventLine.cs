namespace VALNEVIK.Huxley.API.Entities.Lines
{
    public interface IReceivePaymentToSaleEventLine : IReceivePaymentEventLineBase
    {
        int SaleEventId { get; set; }
        /// <summary>The account a foreign invoice's exchange gain or loss on the payment goes to, and how much it is.</summary>
        int? GainLossAccountId { get; set; }
        decimal? GainLossAmount { get; set; }
    }
}
