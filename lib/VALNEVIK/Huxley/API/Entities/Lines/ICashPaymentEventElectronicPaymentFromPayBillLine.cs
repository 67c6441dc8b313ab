namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>An electronic payment line clearing the bill payment made into the electronic clearing account.</summary>
    public interface ICashPaymentEventElectronicPaymentFromPayBillLine : ICashPaymentEventElectronicPaymentLine
    {
        int PayBillEventId { get; set; }
    }
}
