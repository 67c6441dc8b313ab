namespace VALNEVIK.Huxley.API.MSuper
{
    /// <summary>Where a batch of superannuation payments sent to the super payment service stands.</summary>
    public class BatchPaymentStatus
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public bool IsComplete { get; set; }
    }
}
