namespace VALNEVIK.Huxley.Data
{
    /// <summary>The payments last ticked on the prepare electronic payments screen (ids joined by commas), ticked again when it next opens.</summary>
    public class ElectronicPaymentSelection
    {
        public string EventIds { get; set; }
    }
}
