namespace VALNEVIK.Huxley.API.Entities.Lines
{
    /// <summary>An electronic payment line clearing the spend money made into the electronic clearing account.</summary>
    public interface ICashPaymentEventElectronicPaymentFromCashPaymentLine : ICashPaymentEventElectronicPaymentLine
    {
        int CashPaymentEventId { get; set; }
    }
}
