namespace VALNEVIK.Huxley.API.Enums.Payroll
{
    /// <summary>How an employee's pay is paid out.</summary>
    public enum PaymentMethodEmployee
    {
        Cheque,
        Cash,
        DirectDeposit,
        ElectronicPayment,
        NoPayment,
        PaymentCheque = Cheque,
        PayViaElectronicBankTransfer = ElectronicPayment,
    }
}
