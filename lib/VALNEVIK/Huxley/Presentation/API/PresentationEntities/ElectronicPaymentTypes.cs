namespace VALNEVIK.Huxley.Presentation.API.PresentationEntities
{
    /// <summary>The kind of payment waiting in the electronic clearing account; None asks for every kind.</summary>
    public enum ElectronicPaymentTypes
    {
        None,
        SupplierPayment,
        EmployeePayment,
        PaySuperannuation,
        CashPayment,
        DirectDebitPayment,
        DirectCreditPayment,
        DirectCreditCardPayment,
        DirectDebitDebitCard,
    }
}
