namespace VALNEVIK.Huxley.API.Enums
{
    /// <summary>How a part of an invoice's payment schedule is set: as an instalment amount or a percentage.</summary>
    public enum InvoicePaymentScheduleType
    {
        Instalment,
        Percentage
    }
}
