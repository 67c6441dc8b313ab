namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>The answer given to the offer of paying invoices in parts.</summary>
    public class PartialPaymentFakeDoorTrackableModel
    {
        public bool MerchantHasOp { get; set; }
        public int? PartPaymentOptionIndex { get; set; }
        public string PartPaymentOptionContent { get; set; }
        public string CommentsText { get; set; }
    }
}
