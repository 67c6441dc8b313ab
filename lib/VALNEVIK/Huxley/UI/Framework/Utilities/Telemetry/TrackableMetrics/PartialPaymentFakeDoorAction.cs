namespace VALNEVIK.Huxley.UI.Framework.Utilities.Telemetry.TrackableMetrics
{
    /// <summary>What the user did with the offer of paying invoices in parts.</summary>
    public enum PartialPaymentFakeDoorAction
    {
        SubmitOption,
        SubmitNotForMe,
        CloseModal
    }
}
