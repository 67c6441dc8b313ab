namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>An electronic payment line clearing the payroll liability payment made into the electronic clearing account.</summary>
    public interface ICashPaymentEventElectronicPaymentFromPayLiabilityLine : ICashPaymentEventElectronicPaymentLine
    {
        int PayLiabilityEventId { get; set; }
    }
}
