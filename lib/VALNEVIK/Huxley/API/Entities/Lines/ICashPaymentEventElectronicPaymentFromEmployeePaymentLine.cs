namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>An electronic payment line clearing the pay made into the electronic clearing account.</summary>
    public interface ICashPaymentEventElectronicPaymentFromEmployeePaymentLine : ICashPaymentEventElectronicPaymentLine
    {
        int EmployeePaymentEventId { get; set; }
    }
}
