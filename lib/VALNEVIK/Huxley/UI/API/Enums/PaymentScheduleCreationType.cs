namespace VALNEVIK.Huxley.UI.API.Enums
{
    /// <summary>How the parts of a payment schedule are entered: as percentages of the total or as amounts.</summary>
    public enum PaymentScheduleCreationType
    {
        PercentageOfPayment,
        Custom
    }
}
