namespace VALNEVIK.Huxley.UI.Model.Facades.Events
{
    /// <summary>The fee taken out of a customer payment: the cash payment that paid it and its amount with tax.</summary>
    public class MerchantFeeEvent
    {
        public int Id { get; set; }
        public decimal Amount { get; set; }
    }
}
